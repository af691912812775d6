/*
 * Holds one row of values as a plain property bag with no logic of its own. Every member is a
 * public auto-property with a getter and setter, so any caller can read or overwrite any value in
 * any order, and nothing is checked or derived here.
 */
namespace Ixnenex
{
    /// <summary>
    /// A new instance has every string and nullable member set to null and both a and fl set to
    /// zero, because there is no constructor or initializer.
    /// </summary>
    public class GroupLordebex //group megjelenítő lekérdezéshez
    {
        public string az { get; set; }
        public string fk { get; set; }
        /// <summary>
        /// Because a and fl are not nullable, a missing value cannot be told apart from zero.
        /// </summary>
        public int a { get; set; }
        public byte fl { get; set; }
        public string chk { get; set; }
        public string meg { get; set; }
        public string rel { get; set; }
        public string ev { get; set; }
        /// <summary>
        /// pd, aid and the later nullable members can hold null, unlike a and fl.
        /// </summary>
        public byte? pd { get; set; }
        public decimal? aid { get; set; }
        public string dt { get; set; }
        public string kcs { get; set; }
        public string pk { get; set; }
        public string bs { get; set; }
        public string ikt { get; set; }
        public string bn { get; set; }
        public string tn { get; set; }
        public string fkn { get; set; }
        public string fk1 { get; set; }
        public string fkn1 { get; set; }
        public string dn { get; set; }
        public string tk { get; set; }
        public decimal? er { get; set; }
        public decimal? eer { get; set; }
        public decimal? aer { get; set; }
        public string sz { get; set; }
        public int? mina { get; set; }
        public int? maxa { get; set; }
        /// <summary>
        /// Nineteen numbered groups follow, each shaped the same way: a string f, a string n and a
        /// nullable decimal e that share one suffix. There is no indexer or collection over them,
        /// so code that picks a group by number must name each property.
        /// </summary>
        public string f1 { get; set; }
        public string n1 { get; set; }
        public decimal? e1 { get; set; }
        public string f2 { get; set; }
        public string n2 { get; set; }
        public decimal? e2 { get; set; }
        public string f3 { get; set; }
        public string n3 { get; set; }
        public decimal? e3 { get; set; }
        public string f4 { get; set; }
        public string n4 { get; set; }
        public decimal? e4 { get; set; }
        public string f5 { get; set; }
        public string n5 { get; set; }
        public decimal? e5 { get; set; }
        public string f6 { get; set; }
        public string n6 { get; set; }
        public decimal? e6 { get; set; }
        public string f7 { get; set; }
        public string n7 { get; set; }
        public decimal? e7 { get; set; }
        public string f8 { get; set; }
        public string n8 { get; set; }
        public decimal? e8 { get; set; }
        public string f9 { get; set; }
        public string n9 { get; set; }
        public decimal? e9 { get; set; }
        public string f10 { get; set; }
        public string n10 { get; set; }
        public decimal? e10 { get; set; }
        public string f11 { get; set; }
        public string n11 { get; set; }
        public decimal? e11 { get; set; }
        public string f12 { get; set; }
        public string n12 { get; set; }
        public decimal? e12 { get; set; }
        public string f13 { get; set; }
        public string n13 { get; set; }
        public decimal? e13 { get; set; }
        public string f14 { get; set; }
        public string n14 { get; set; }
        public decimal? e14 { get; set; }
        public string f15 { get; set; }
        public string n15 { get; set; }
        public decimal? e15 { get; set; }
        public string f16 { get; set; }
        public string n16 { get; set; }
        public decimal? e16 { get; set; }
        public string f17 { get; set; }
        public string n17 { get; set; }
        public decimal? e17 { get; set; }
        public string f18 { get; set; }
        public string n18 { get; set; }
        public decimal? e18 { get; set; }
        /// <summary>
        /// Group 19 is the last, so a twentieth group would need three new properties.
        /// </summary>
        public string f19 { get; set; }
        public string n19 { get; set; }
        public decimal? e19 { get; set; }
    }
}
