/*
 * Plain property containers with no behaviour. ResultItem and ResultItem1 share the same trailing
 * fields, from KozosDt to K, and differ only in their leading fields. ResultItem holds Megnevezes,
 * the three Kotelezettseg fields of a Tetelx and a BevallasDatum. ResultItem1 holds Megnevezes and
 * the Penzforgalom fields of a Tetelx except the ElszamolasiSzamlajelzo flag.
 */
using System.Data.Entity;

namespace Ixnenex
{
    public class ResultData
    {
		public string az { get; set; }
        public string dt { get; set; }
        public string pk { get; set; }
        public string bs { get; set; }
        public string tn { get; set; }
        public string fk { get; set; }
        public string fkn { get; set; }
        public decimal? t { get; set; }
        public decimal? k { get; set; }
        public string sz { get; set; }
    }



    public class ResultItem
    {
        public string Megnevezes { get; set; }
        public string KotelezettsegDatum { get; set; }
        public string BevallasDatum { get; set; }
        public string KotelezettsegMegnevezes { get; set; }
        /// <summary>
        /// Nullable, so an absent amount can be told apart from zero.
        /// </summary>
        public decimal? KotelezettsegEloiras { get; set; }
        public string KozosDt { get; set; }
        public string KozosRendDt { get; set; }
		public string Az { get; set; }
        public string Dt { get; set; }
        public string Konyvdt { get; set; }
        public string Fk { get; set; }
        public string Fkn { get; set; }
        public decimal? K { get; set; }

    }
    public class ResultItem1
    {
		public string Megnevezes { get; set; }
        public string PenzforgalomTeljesites { get; set; }
        public string PenzforgalomTetelTipus { get; set; }
        /// <summary>
        /// Nullable here, unlike the non-nullable decimal on Tetelx, so an amount that is never set
        /// stays null instead of 0.
        /// </summary>
        public decimal? PenzforgalomBefizetes { get; set; }
        public string KozosDt { get; set; }
        public string KozosRendDt { get; set; }
		public string Az { get; set; }
        public string Dt { get; set; }
        public string Konyvdt { get; set; }
        public string Fk { get; set; }
        public string Fkn { get; set; }
        public decimal? K { get; set; }

    }



}
