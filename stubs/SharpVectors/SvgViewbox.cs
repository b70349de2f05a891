/*
 * Stand-in for SharpVectors' SvgViewbox (the library is not served by any registry here): a plain
 * Viewbox with the Uri Source dependency property that FullScreenToolbar sets. It draws nothing of
 * the SVG; the real SharpVectors.Converters.Wpf package takes its place on a Windows build.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://sharpvectors.codeplex.com/svgc/", "SharpVectors.Converters")]

namespace SharpVectors.Converters
{
    public class SvgViewbox : Viewbox
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(Uri), typeof(SvgViewbox));

        public Uri Source
        {
            get => (Uri)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }
    }
}
