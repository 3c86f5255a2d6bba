/*
 * Two one-way WPF value converters for bindings: one turns a bool into a muted or speaker glyph,
 * the other into a green or red brush. The colour converter returns gray for anything that is not
 * a bool, including null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace VelnoVo
{
    // Bool değerini ses ikonuna çeviren converter (🔇/🔊)
    public class BoolToMuteIconConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return (bool)value! ? "🔇" : "🔊";
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Both converters throw here, so any binding that uses them must stay one-way.
            throw new NotSupportedException();
        }
    }

    // Bool değerine göre renk döndüren converter
    public class BoolToColorConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is bool isGood)
            {
                return isGood
                    ? new SolidColorBrush(Color.FromRgb(39, 174, 96))  // #27AE60 - Yeşil
                    : new SolidColorBrush(Color.FromRgb(231, 76, 60)); // #E74C3C - Kırmızı
            }

            return new SolidColorBrush(Colors.Gray);
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
