/*
 * Holds plain data classes for form fields, form header data, monthly summary rows and invoice
 * rows, plus a WPF value converter. The classes have no logic; callers fill and read their
 * properties. The converter turns an integer binding value into a color string, choosing between
 * two palettes according to whether the user's window style is "DarkStyle".
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;





namespace Ixnenex
{
	/// <summary>
	/// Pairs an eazon key with a string Value; both start as null.
	/// </summary>
	public class Mezok
	{
		public string eazon { get; set; }

		public string Value { get; set; }

		public Mezok()
		{

		}
	}



	/// <summary>
	/// Every property is a string, so tol and ig stay as text and are not parsed or checked here.
	/// </summary>
	public class NyomtatvanyInformacio
	{
		public string nyomtatvanyazonosito { get; set; }

		public string nyomtatvanyverzio { get; set; }

		public string nev { get; set; }

		public string adoszam { get; set; }

		public string megnevezes { get; set; }

		public string azonosito { get; set; }

		public string tol { get; set; }

		public string ig { get; set; }

		public NyomtatvanyInformacio()
		{


		}
	}

	/// <summary>
	/// One summary row with twelve monthly nullable amounts; nothing here computes Vegosszesen from
	/// the months, so whoever fills the row must set it.
	/// </summary>
	public class Osszesites_Seged
	{
		public string Megnevezes { get; set; }
		public string Adokulcs { get; set; }
		public decimal? Januar { get; set; }
		public decimal? Februar { get; set; }
		public decimal? Marcius { get; set; }
		public decimal? Aprilis { get; set; }
		public decimal? Majus { get; set; }
		public decimal? Junius { get; set; }
		public decimal? Julius { get; set; }
		public decimal? Augusztus { get; set; }
		public decimal? Szeptember { get; set; }
		public decimal? Oktober { get; set; }
		public decimal? November { get; set; }
		public decimal? December { get; set; }
		public decimal? Vegosszesen { get; set; }

	
	}

	public class AfaBevallasKapcs_Seged
	{
	
		public int AfaBevallasKapcsId { get; set; }

		public int BeolvSzamlakId { get; set; }

	
		public DateTime? Szlateljdatum { get; set; }
	
		public string Szlasorszam { get; set; }

		public string StornoElozmeny { get; set; }

		public string ElolegElozmeny { get; set; }

		public int ElolegVizjel { get; set; }

		public string EladoNev { get; set; }

		public decimal? Vegosszeg { get; set; }

		public decimal? Vegosszeghuf { get; set; }

		public int AfaBevallasMlapId { get; set; }

		public string Telj { get; set; }

		public string SzlaSzam { get; set; }

		public string PartNev { get; set; }

		public string Tipus { get; set; }

		public string Idoszak { get; set; }

		public string Adoszam { get; set; }

		public decimal? Brutto { get; set; }
		
		public bool Elteres { get; set; }
		


	}


	/// <summary>
	/// Most unprefixed properties have an M-prefixed twin, so one row can carry two versions of the
	/// same invoice columns side by side; Adoszam and BeolvSzamlakId have no twin.
	/// </summary>
	public class M_KLap_Seged
	{
	

		public int? BeolvSzamlakId { get; set; }


		public string Tipus { get; set; }

		public string Idoszak { get; set; }

		public string Adoszam { get; set; }

		public string PartNev { get; set; }

		public string SzlaSzam { get; set; }

		public string ElSzlaSzam { get; set; }

		public string SzlaTip { get; set; }

		public string Kelt { get; set; }

		public string Telj { get; set; }

		public decimal? AdoAlap { get; set; }

		public decimal? Ado { get; set; }

		public decimal? Brutto { get; set; }

		public string PartNev1 { get; set; }

	
		public string TechnikaiSzlasz { get; set; }

	
		public string MTipus { get; set; }

	
		public string MIdoszak { get; set; }

		

	
		public string MPartNev { get; set; }

		

	
		public string MSzlaSzam { get; set; }

	
		public string MSzlaTip { get; set; }

		
		public string MElSzlaSzam { get; set; }

		
		public string MKelt { get; set; }

		public string MTelj { get; set; }

		
		public decimal? MAdoAlap { get; set; }

		
		public decimal? MAdo { get; set; }

		
		public decimal? MBrutto { get; set; }


	}

	public class ColorConvertertyle_Vizjel : IValueConverter

	{
		/// <summary>
		/// Created once per converter instance; its WindowStilus is read again on every Convert
		/// call.
		/// </summary>
		UserPreferences userPrefs = new UserPreferences();
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var colorFromString_Arany = (Color)ColorConverter.ConvertFromString("#630066");
			var colorFromString_Violet = (Color)ColorConverter.ConvertFromString("#FFffcc00");

			var colorFromString_DarkArany = (Color)ColorConverter.ConvertFromString("#FFFF8C00");
			var colorFromString_DarkViolet = (Color)ColorConverter.ConvertFromString("#FF9900");

			var colorFromString_DarkRed = (Color)ColorConverter.ConvertFromString("#FF0FBEFF");
			var colorFromString_Red = (Color)ColorConverter.ConvertFromString("#FF151A21");

			// Unboxing to int throws if value is null or is not a boxed int, so the binding source
			// must supply an int.
			if ((int)value == 1)
			{
				// Exact, case-sensitive match; any other style string, including null, takes the
				// else palette.
				if (userPrefs.WindowStilus == "DarkStyle")
				{
					// Returns the color's string form rather than a Brush, so the binding target
					// must accept a string or convert it itself.
					return colorFromString_Violet.ToString();

				}
				else
				{
					return colorFromString_Arany.ToString();

				}
			}
			else if ((int)value == 2)
			{
				if (userPrefs.WindowStilus == "DarkStyle")
				{
					return colorFromString_DarkArany.ToString();

				}
				else
				{
					return colorFromString_DarkViolet.ToString();

				}

			}
			else
			{
				// Every value other than 1 and 2, for example 0 or -5, lands here.
				if (userPrefs.WindowStilus == "DarkStyle")
				{
					return colorFromString_DarkRed.ToString();

				}
				else
				{
					return colorFromString_Red.ToString();

				}


			}

		}
		/// <summary>
		/// Always throws, so the converter suits only one-way bindings.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
