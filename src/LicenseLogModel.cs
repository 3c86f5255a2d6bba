/*
 * One license log entry, serialized to JSON by LicenseLogger. The two Formatted properties are
 * computed from the stored fields, with a day-first date and a 24-hour clock. They have public
 * getters, so the serializer also writes them to the file.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace VelnoVo
{
    public class LicenseLogModel
    {
        public int Id { get; set; }
        
        [Required]
        public DateTime DateTime { get; set; }
        
        [Required]
        [MaxLength(100)]
        public string Action { get; set; } = string.Empty;
        
        [MaxLength(500)]
        public string Details { get; set; } = string.Empty;
        
        [MaxLength(50)]
        public string Status { get; set; } = string.Empty;
        
        public string FormattedDateTime => DateTime.ToString("dd.MM.yyyy HH:mm:ss");
        
        public string FormattedLog => $"{FormattedDateTime} - {Action}: {Details} [{Status}]";
    }
}
