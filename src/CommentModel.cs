/*
 * Holds one comment row for display, with the time shown as 24-hour hours:minutes:seconds and a
 * default light background colour string.
 */
using System;

namespace VelnoVo
{
    public class CommentModel
    {
        public string Username { get; set; } = string.Empty;
        public string Comment { get; set; } = string.Empty;
        public DateTime Timestamp { get; set; }
        public string TimestampDisplay => Timestamp.ToString("HH:mm:ss");
        public string BackgroundColor { get; set; } = "#F8F9FA";
    }
}
