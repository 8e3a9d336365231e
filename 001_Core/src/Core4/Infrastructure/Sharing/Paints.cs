/*
 * Builds a fixed set of SkiaSharp paints for drawing text and strokes, loading Roboto Light and
 * Bold typefaces from embedded resources. The constructor creates both typefaces before any paint
 * because five of the seven paints reference them. The paints share the typefaces rather than
 * owning them, so Dispose releases every paint and then both typefaces. Wrap an instance in using,
 * and do not use its paints after it is disposed.
 */
using System;
using System.IO;
using System.Reflection;
using SkiaSharp;

namespace STAmina.Core4.Infrastructure.Sharing
{
    public class Paints : IDisposable
    {
        /// <summary>
        /// Null when the embedded font is not found, in which case paints using it fall back to
        /// SkiaSharp's default typeface.
        /// </summary>
        private readonly SKTypeface _typefaceLight;
        private readonly SKTypeface _typefaceBold;

        public SKPaint Paint { get; set; }
        public SKPaint HeaderPaint { get; set; }
        public SKPaint SummaryTextPaint { get; set; }
        public SKPaint DescriptionTextPaint { get; set; }
        public SKPaint TextPaint { get; set; }
        public SKPaint ScoreSectionPaint { get; set; }
        public SKPaint ScoreSectionPaintBig { get; set; }

        public Paints()
        {
            // Must run before the paint initializers below, which capture these fields.
            _typefaceLight = GetTypeface("Roboto-Light.ttf");
            _typefaceBold = GetTypeface("Roboto-Bold.ttf");

            Paint = new SKPaint
            {
                IsAntialias = true,
                Color = SKColors.Blue,
                StrokeWidth = 2
            };

            HeaderPaint = new SKPaint()
            {
                TextSize = 16,
                IsAntialias = true,
                Color = new SKColor(255, 255, 255),
                TextAlign = SKTextAlign.Center,
                Typeface = _typefaceLight
            };

            SummaryTextPaint = new SKPaint()
            {
                TextSize = 12,
                IsAntialias = true,
                Color = new SKColor(255, 255, 255),
                TextAlign = SKTextAlign.Center,
                Typeface = _typefaceBold
            };

            DescriptionTextPaint = new SKPaint()
            {
                TextSize = 12,
                IsAntialias = true,
                Color = new SKColor(255, 255, 255),
                TextAlign = SKTextAlign.Center,
                Typeface = _typefaceBold
            };

            TextPaint = new SKPaint()
            {
                TextSize = 16,
                IsAntialias = true,
                Color = SKColors.White,
                TextAlign = SKTextAlign.Center,
                FakeBoldText = true,
                Typeface = _typefaceBold
            };


            // No typeface is set, so the default typeface is used, with FakeBoldText adding
            // weight.
            ScoreSectionPaint = new SKPaint()
            {
                TextSize = 64,
                IsAntialias = true,
                FakeBoldText = true,
                Color = new SKColor(255, 255, 255),
                StrokeWidth = 8,
                TextAlign = SKTextAlign.Center
            };

            ScoreSectionPaintBig = new SKPaint()
            {
                TextSize = 108,
                IsAntialias = true,
                Color = new SKColor(255, 255, 255),
                StrokeWidth = 30,
                TextAlign = SKTextAlign.Center,
                Typeface = _typefaceBold
            };

        }

        /// <summary>
        /// Paints are released before the typefaces they reference. The typefaces use ?. because
        /// GetTypeface can return null. The paints are dereferenced directly, so a null stored
        /// through a setter makes this throw.
        /// </summary>
        public void Dispose()
        {
            Paint.Dispose();

            HeaderPaint.Dispose();
            SummaryTextPaint.Dispose();
            DescriptionTextPaint.Dispose();
            TextPaint.Dispose();
            ScoreSectionPaint.Dispose();
            ScoreSectionPaintBig.Dispose();
            _typefaceBold?.Dispose();
            _typefaceLight?.Dispose();
        }

        /// <summary>
        /// Looks up fullFontName among the embedded resources of the assembly that contains
        /// ResultDrawingHelper, using ResourceLoader. It returns null when no stream is found, and
        /// otherwise a typeface read from that stream.
        /// </summary>
        private SKTypeface GetTypeface(string fullFontName)
        {
            var assembly = typeof(ResultDrawingHelper).GetTypeInfo().Assembly;
            Stream stream = new ResourceLoader().GetEmbeddedResourceStream(assembly, fullFontName);
            if (stream == null)
            {
                return null;
            }

            return SKTypeface.FromStream(stream);
        }
    }
}
