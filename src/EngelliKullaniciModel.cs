/*
 * Data record with an integer key, a required user name, a reason string defaulting to empty, and
 * a timestamp.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace VelnoVo
{
    public class EngelliKullaniciModel
    {
        [Key]
        public int Id { get; set; }

        [Required]
        public string KullaniciAdi { get; set; } = string.Empty;

        public string EngellemeSebebi { get; set; } = string.Empty;

        public DateTime EngellenmeTarihi { get; set; }
    }
}
