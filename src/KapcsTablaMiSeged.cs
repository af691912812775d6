/*
 * A logic-free property bag. Its id, date and decimal fields are nullable, so any of them can stay
 * unset, and nothing here checks or relates the values to each other.
 */
namespace Ixnenex
{
  public class KapcsTablaMiSeged
  {
    public int? BeolvSzamlakId { get; set; }
    public string VevoSzallJelzes { get; set; }
    public string Szlasorszam { get; set; }
    public System.DateTime? Szladatum { get; set; }
    public string EladoNev { get; set; }
    public string EladoNev1 { get; set; }
    public string Penznem { get; set; }
    public decimal? Vegosszeg { get; set; }
    public decimal? Vegosszegdev { get; set; }
    public string az { get; set; }
    public string dt { get; set; }
    public string pk { get; set; }
    public string sz { get; set; }
    public decimal? Oer { get; set; }
    public decimal? Eer { get; set; }
    public decimal? Der { get; set; }
  }
}
