/*
 * Entity Framework entity for table TudasBankkonyveles. It holds a 12-character account, a
 * one-character mark, transaction type text, partner account number and name, a 70-character
 * kontir string and a two-character TIrany code.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace Ixnenex.Model
{
    [Table("TudasBankkonyveles")]
    public class TudasBankkonyveles
    {
        public int TudasBankkonyvelesId { get; set; }

        [StringLength(12)]
        public string TBankSzla { get; set; }

        [StringLength(1)]
        public string tranzakciojeloles { get; set; }

        [StringLength(250)]
        public string tranzakciotipus { get; set; }

        [StringLength(38)]
        public string partnerszlaszam { get; set; }

        [StringLength(100)]
        public string partnerneve { get; set; }

        [StringLength(70)]
        public string kontir { get; set; }

        /// <summary>
        /// At most two characters fit, so longer values are rejected by Entity Framework validation
        /// before saving.
        /// </summary>
        [StringLength(2)]
        public string TIrany { get; set; }

    }
}
