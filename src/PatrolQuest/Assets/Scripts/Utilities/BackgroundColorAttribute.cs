/*
 * Three attributes that only store their constructor arguments for code that reads them by
 * reflection: a background colour parsed from a hex string by AdditionalColorConsts.HexToColor, a
 * float offset, and a header format string with the property names it draws on.
 */
using System;

namespace DRARITEC.PatrolQuest.Assets.Scripts.Utilities
{
	public class BackgroundColorAttribute : Attribute
	{
		public BackgroundColorAttribute(string hexColor)
		{
			Color = AdditionalColorConsts.HexToColor(hexColor);
		}

		public UnityEngine.Color Color { get; private set; }
	}

	public class OffsetAttribute : Attribute
	{
		public OffsetAttribute(float offset)
		{
			Offset = offset;
		}

		public float Offset { get; private set; }
	}

	public class ItemHeaderAttribute : Attribute
	{
		/// <summary>
		/// Because the names are a params array, omitting them yields an empty array rather than
		/// null.
		/// </summary>
		public ItemHeaderAttribute(string headerFormat, params string[] headerPropertyNames)
		{
			HeaderFormat = headerFormat;
			HeaderPropertyNames = headerPropertyNames;
		}

		public string HeaderFormat { get; private set; }

		public string[] HeaderPropertyNames { get; private set; }
	}
}
