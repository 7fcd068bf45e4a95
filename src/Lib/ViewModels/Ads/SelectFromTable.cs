/*
 * Maps each kind of selectable table to its Danish heading and builds the screen title from that
 * heading.
 */
using System;
using Lib;
using Lib.Entity;
using System.Runtime.CompilerServices;

namespace Lib.ViewModels.Ads
{
	/// <summary>
	/// Viewmodel for the SelectFromTable view
	/// </summary>
	public class SelectFromTable : BaseModel
	{
		/// <summary>
		/// Members are numbered from 1, so default(TableType), which is 0, matches no case in
		/// GetSectionHeader.
		/// </summary>
		public enum TableType
        {
            Region = 1,
            Color = 2,
            Kind = 3,
            Model = 4,
            Brand = 5,
            Year = 6,
            Accessory = 7
        }

		/// <summary>
		/// Returns the heading for a table type. Any value outside the seven members, such as 0 or
		/// 8 cast to TableType, keeps the initial string.Empty.
		/// </summary>
		public string GetSectionHeader(TableType type)
		{
			string title = string.Empty;
			switch (type)
			{
				case TableType.Brand:
					title = "Mærke";
					break;
                case TableType.Model:
                    title = "Model";
                    break;
                case TableType.Kind:
                    title = "Type";
                    break;
                case TableType.Color:
                    title = "Farve";
                    break;
                case TableType.Accessory:
                    title = "Udstyr";
                    break;
                case TableType.Year:
                    title = "Årgang";
                    break;
                case TableType.Region:
                    title = "Region";
                    break;
			}

			return title;
		}

		/// <summary>
		/// Prefixes the heading with "Vælg ". For a type with no heading, the result is just that
		/// prefix, including its trailing space.
		/// </summary>
		public string GetTitle(TableType type)
		{
			return string.Format("Vælg {0}", this.GetSectionHeader(type));
		}


	}
}
