/*
 * Entity keyed by Id, with a required KullaniciAdi string, two DateTime stamps and an int counter,
 * annotated through DataAnnotations.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace VelnoVo
{
    public class KullaniciTakipModel
    {
        [Key]
        public int Id { get; set; }

        [Required]
        public string KullaniciAdi { get; set; } = string.Empty;

        public DateTime IlkGorulusTarihi { get; set; }
        public DateTime SonGorulusTarihi { get; set; }
        public int ToplamPeySayisi { get; set; }
    }
}
