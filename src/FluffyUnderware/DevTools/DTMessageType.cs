/*
 * Defines four message severities, numbered from None at zero up to Error at three.
 */
using UnityEngine;

namespace FluffyUnderware.DevTools
{
	public enum DTMessageType
	{
		None=0,
		Info=1,
		Warning=2,
		Error=3
	}
}
