/*
 * Entity Framework entity for table TargyiEszk. It holds item details, a quantity, dates, amounts
 * and several 12-character account codes. Two parallel settings groups, prefixed Sztv_ and Ado_,
 * each pair a double percentage with a nullable year count. Its child TargyiEszkEcsadatok rows
 * hang off the Tetetels collection and link back through their own TargyiEszkId.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace Ixnenex.Model
{
    [Table("TargyiEszk")]
    public class TargyiEszk
    {
        public int? TargyiEszkId { get; set; }

        public int? BeoSzamlakTetelId { get; set; }

        [StringLength(30)]
        public string TeTipus { get; set; }

        [StringLength(200)]
        public string TeNeve { get; set; }

        [StringLength(100)]
        public string TeLeltszam { get; set; }

        [StringLength(50)]
        public string TeMuSzam { get; set; }

        /// <summary>
        /// As a non-nullable int, the quantity reads 0 on a new object until it is set.
        /// </summary>
        public int TeMennyiseg { get; set; }

        [StringLength(30)]
        public string TeMegyseg { get; set; }

        [StringLength(100)]
        public string TeBizszam { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Bekertek { get; set; }

        /// <summary>
        /// Bekdt is non-nullable, unlike the two nullable dates below, so it always carries a
        /// value, DateTime.MinValue if never set.
        /// </summary>
        public DateTime Bekdt { get; set; }

        public DateTime? Aktivalasdt { get; set; }     
        public DateTime? Nyitodt { get; set; }

        [Column(TypeName = "numeric")]
        public decimal? Nyitoecs { get; set; }

        /// <summary>
        /// These percentages are non-nullable doubles, while the matching year counts are nullable.
        /// </summary>
        public double Sztv_ecsszazalek { get; set; }

        public int? Sztv_evekszama { get; set; }

        public int? Maradvanyertek { get; set; }

        public double Ado_ecsszazalek { get; set; }

        public int? Ado_evekszama { get; set; }

        public int? Fejltartalek { get; set; }

        [StringLength(12)]
        public string Eszkszla { get; set; }

        [StringLength(12)]
        public string Ecsszla { get; set; }

        [StringLength(12)]
        public string Tfecsszla { get; set; }

        [StringLength(12)]
        public string Ecsktgszla { get; set; }

        [StringLength(12)]
        public string Gyakorisag { get; set; }

        [StringLength(200)]
        public string Szallito { get; set; }

        [StringLength(50)]
        public string Helyseg { get; set; }

        [StringLength(50)]
        public string Hely { get; set; }


        /// <summary>
        /// The list is created with the object and has no setter, so a new item starts with an
        /// empty list rather than null. Callers change its contents instead of replacing it.
        /// </summary>
        private readonly ObservableListSource<TargyiEszkEcsadatok> _tetetels = new ObservableListSource<TargyiEszkEcsadatok>();
        public virtual ObservableListSource<TargyiEszkEcsadatok> Tetetels
        {
            get
            {
                return _tetetels;
            }
        }
    }
}
