namespace Ixnenex {
    using System;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    
    
    [Table("FokonyviSzamlak")]
    public class FokonyviSzamlak {
        /// <summary>
        /// FokonyviSzamlakId is the key; Fokszam holds at most 12 characters.
        /// </summary>
        [Key()]
        public int FokonyviSzamlakId { get; set; }
        [StringLength(12)]
        public string Fokszam { get; set; }
        [StringLength(12)]
        public string MFokszam { get; set; }
        [StringLength(250)]
        public string Foknev { get; set; }
        /// <summary>
        /// Has no setter, so EF does not map it by convention. Fokszam "381" and Foknev "Bank" give
        /// "381 - Bank"; a null part becomes empty, as in "381 - ".
        /// </summary>
        public string Foksoresnev
        {
            get { return Fokszam + " - " + Foknev; }
        }
        public Nullable<byte> Tipus { get; set; }
        [StringLength(250)]
        public string Csoport { get; set; }
        [StringLength(5)]
        public string MerlegsorO { get; set; }
        [StringLength(250)]
        public string MerlegO { get; set; }
        [StringLength(20)]
        public string MerlegKod { get; set; }
        [StringLength(250)]
        public string Athelyezes { get; set; }
        public Nullable<bool> Torolt { get; set; }
        public Nullable<System.DateTime> CreateDate { get; set; }
        public Nullable<System.DateTime> EndDate { get; set; }
    }
}
