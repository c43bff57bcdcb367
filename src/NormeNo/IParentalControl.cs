/*
 * Declares a parental control prompt with a show method and an AgeConfirmed event.
 */
using System;

namespace NormeNo
{
	public interface IParentalControl
	{
		event Action AgeConfirmed;

		void ShowParentalControl();
	}
}
