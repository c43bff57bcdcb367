/*
 * Declares enums for operating system, screen resolution tier and shadow type.
 */
using System;
using UnityEngine;

namespace DRARITEC.Unity.Platform
{
	public enum OperatingSystem
	{
		iOS,
		Android,
		Unknown
	}

	public enum ScreenResolution
	{
		SD,
		HD,
		SHD
	}

	public enum ShadowsType
	{
		MultiBlob,
		Rendered
	}
}
