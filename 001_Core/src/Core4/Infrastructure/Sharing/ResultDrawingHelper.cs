/*
 * Renders a 500 by 500 PNG share image, of either a personal best time or a table result, and
 * returns the encoded bytes. Each public method first fills a new ShareDataState through
 * PreparePersonalBestData or PrepareTableData. Setup then works out every section's coordinates
 * from that state into static properties and creates the Skia surface. The Draw methods paint the
 * background, header, description, score and footer in that order, and CreateFile snapshots the
 * surface last. Because layout and canvas are static and shared, the steps must run in this order
 * and two images must not be built at the same time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MoreLinq;
using I18NPortable;
using SkiaSharp;
using Svg.Skia;
using STAmina.Core.Database.Enumerators;
using STAmina.Core.Infrastructure;
using STAmina.Core.ViewModels.Main;
using STAmina.Core4.Constants;
using STAmina.Core.Models;

namespace STAmina.Core4.Infrastructure.Sharing
{
    /// <summary>
    /// Sections are stacked from top to bottom: header, description, score, footer. The score band
    /// starts at the description's end, so the optional summary row is drawn inside the description
    /// band.
    /// </summary>
    public static class ResultDrawingHelper
    {
        /// <summary>
        /// Both are set by Setup. DrawBackground fills the image with the start colour.
        /// </summary>
        private static SKColor BackgroundStartColor { get; set; }
        private static SKColor BackgroundEndColor { get; set; }
        /// <summary>
        /// Setup disposes the previous surface before it creates the next one, and CreateFile
        /// snapshots it. canvas belongs to the current surface.
        /// </summary>
        private static SKSurface surface { get; set; }
        private static SKCanvas canvas { get; set;  }
        private static int resultViewWidth { get; set; }
        private static int resultViewHeight { get; set; }
        private static int contentViewWidth { get; set; }
        private static int contentViewHeight { get; set; }
        /// <summary>
        /// Horizontal bounds of the content area, 25 and 475 for the 500 pixel image.
        /// </summary>
        private static int sectionsStartX { get; set; }
        private static int sectionsEndX { get; set; }
        /// <summary>
        /// Vertical bands in pixels, recomputed by Setup for every image. DrawDescriptionSection
        /// and DrawScoreSection shift scoreSectionStartY and scoreSectionEndY in place, which
        /// affects only the current image.
        /// </summary>
        private static int headerSectionHeight { get; set; }
        private static int headerSectionStartY { get; set; }
        private static int headerSectionEndY { get; set; }
        private static int descriptionSectionHeight { get; set; }
        private static int descriptionSectionStartY { get; set; }
        private static int descriptionSectionEndY { get; set; }
        private static int resultSummaryHeight { get; set; }
        private static int resultSummaryStartY { get; set; }
        private static int resultSummaryEndY { get; set; }
        private static int scoreSectionHeight { get; set; }
        private static int scoreSectionStartY { get; set; }
        private static int scoreSectionEndY { get; set; }
        private static int footerSectionHeight { get; set; }
        private static int footerSectionStartY { get; set; }
        private static int footerSectionEndY { get; set; }

        /// <summary>
        /// The state must be prepared before Setup, which reads its height percent. The description
        /// is drawn with isPersonalBest set to true, so only a larger icon appears there and the
        /// score section is not shifted.
        /// </summary>
        public static byte[] CreatePersonalBestResult(string personalBestTime)
        {
            using (var paints = new Paints())
            {
                var state = new ShareDataState();
                
                PreparePersonalBestData(personalBestTime, state);
                Setup(paints, state);

                DrawBackground(paints);

                DrawHeaderSection("share_personal_best_title".Translate().ToUpper(), paints);
                DrawDescriptionSection(paints, state, true);
                
                DrawScoreSection(paints, state);

                DrawFooterSection();

                return CreateFile();
            }
        }

        /// <summary>
        /// Builds the table share image. The intervals supply the longest apnea and shortest rest
        /// for the score section. maxApneaTime is read only for Wonka tables, where it must not be
        /// null.
        /// </summary>
        public static byte[] CreateResultImage(BaseTableViewModel tableViewModel, IList<IInterval> intervals, TimeSpan? maxApneaTime)
        {
            using (var paints = new Paints())
            {
                var state = new ShareDataState();

                PrepareTableData(tableViewModel, intervals, maxApneaTime, state);
                Setup(paints, state);

                DrawBackground(paints);

                DrawHeaderSection("share_title".Translate().ToUpper(), paints);
                DrawDescriptionSection(paints, state);

                DrawScoreSection(paints, state);

                DrawFooterSection();

                return CreateFile();
            }
        }

        /// <summary>
        /// Personal best layout: no description text, no summary row and an unsplit score section.
        /// The description band uses the same 0.32 height as the tables.
        /// </summary>
        private static void PreparePersonalBestData(string personalBestTime, ShareDataState state)
        {
            state.TableIconName = "personalbest.svg";
            state.ScoreSectionHasSplitView = false;
            state.DescriptionSectionHeightPercent = 0.32f;
            state.ScoreSectionText = "share_personal_best_result_text".Translate();
            state.ScoreSectionBestResult = personalBestTime;
            SKColor.TryParse("#EDCF8B", out var iconColor);
            state.IconColor = iconColor;
        }

        /// <summary>
        /// Among Apnea intervals, a null Time counts as TimeSpan.MinValue, so it never beats a real
        /// time. MaxBy yields every tied maximum and First takes the earliest. With no Apnea
        /// interval, First throws InvalidOperationException.
        /// </summary>
        private static string GetMaxApnea(IList<IInterval> intervals)
        {
            return intervals.Where(i => i.IntervalType == IntervalTypeEnum.Apnea).MaxBy(o => o.Time ?? TimeSpan.MinValue).First().TimeFormatted;
        }
        
        /// <summary>
        /// Mirror of GetMaxApnea for Rest intervals: a null Time counts as TimeSpan.MaxValue, and
        /// First throws when there is no Rest interval.
        /// </summary>
        private static string GetMinRest(IList<IInterval> intervals)
        {
            return intervals.Where(i => i.IntervalType == IntervalTypeEnum.Rest).MinBy(o => o.Time ?? TimeSpan.MaxValue).First().TimeFormatted;
        }
        
        /// <summary>
        /// Maps the table type to an icon, an icon colour, a description, summary items and score
        /// texts. Every handled type adds three summary items, the rounds item first.
        /// </summary>
        private static void PrepareTableData(BaseTableViewModel tableViewModel,  IList<IInterval> intervals, TimeSpan? maxApneaTime, ShareDataState state)
        {
            // Stays white unless a case parses a table colour; the default case keeps white.
            SKColor iconColor = SKColors.White;

            SKColor.TryParse(ColorsConstants.RestColor, out var restColor);
            SKColor.TryParse(ColorsConstants.ApneaColor, out var apneaBestColor);

            switch (tableViewModel.Data.TableType)
            {
                case TableType.O2:
                case TableType.Wonka:
                    // O2 and Wonka show a single best result, so their score section is not split.
                    state.ScoreSectionHasSplitView = false;
                    state.ResultSummaryItems.Add(new ResultSummaryItem
                    {
                        DescriptionText = "share_rounds".Translate(), HasLogo = true,
                        ResultText = tableViewModel.Data.Rounds.ToString(), ResultTextColor = SKColors.White
                    });
                    // Here and for Mix, InfoPlace1 is the apnea value and InfoPlace2 the rest
                    // value. CO2 and Custom use them the other way round.
                    state.ResultSummaryItems.Add(new ResultSummaryItem
                    {
                        DescriptionText = "share_apnea_best".Translate(), HasLogo = false,
                        ResultText = tableViewModel.InfoPlace1, ResultTextColor = apneaBestColor
                    });
                    state.ResultSummaryItems.Add(new ResultSummaryItem
                    {
                        DescriptionText = "share_rest_best".Translate(), HasLogo = false,
                        ResultText = tableViewModel.InfoPlace2, ResultTextColor = restColor
                    });
                    state.DescriptionSectionHeightPercent = 0.32f;
                    state.DrawResultsSummarySection = true;
                    state.HasDescriptionSectionText = true;
                    state.ResultSummaryItemsCount = 3;
                    if (tableViewModel.Data.TableType == TableType.Wonka)
                    {
                        state.TableIconName = "icon_wonka.svg";
                        SKColor.TryParse("#B88FC1", out iconColor);
                        state.TableDescriptionText = "tabletype_wonkadesc".Translate();
                    }
                    else
                    {
                        state.TableIconName = "icon_o2.svg";
                        SKColor.TryParse(ColorsConstants.ResultO2Color, out iconColor);
                        state.TableDescriptionText = "tabletype_o2desc".Translate();
                    }
                    state.ScoreSectionText = "share_score_section_text".Translate();
                    // Wonka takes its best result from maxApneaTime, and Value throws if that is
                    // null. O2 takes the longest Apnea interval instead.
                    state.ScoreSectionBestResult = tableViewModel.Data.TableType == TableType.Wonka ? maxApneaTime.Value.FormatForView(): GetMaxApnea(intervals);
                    break;
                case TableType.CO2:
                case TableType.Mix:
                    // Only the rounds item is shared. The apnea and rest items are added per type
                    // below, because Mix and CO2 read InfoPlace1 and InfoPlace2 in opposite roles.
                    state.ResultSummaryItems.Add(new ResultSummaryItem
                    {
                        DescriptionText = "share_rounds".Translate(), HasLogo = true,
                        ResultText = tableViewModel.Data.Rounds.ToString(), ResultTextColor = SKColors.White
                    });
                    state.DescriptionSectionHeightPercent = 0.32f;
                    state.DrawResultsSummarySection = true;
                    state.HasDescriptionSectionText = true;
                    state.ResultSummaryItemsCount = 3;
                    if (tableViewModel.Data.TableType == TableType.Mix)
                    {
                        state.ResultSummaryItems.Add(new ResultSummaryItem
                        {
                            DescriptionText = "share_apnea_best".Translate(), HasLogo = false,
                            ResultText = tableViewModel.InfoPlace1, ResultTextColor = apneaBestColor
                        });
                        state.ResultSummaryItems.Add(new ResultSummaryItem
                        {
                            DescriptionText = "share_rest_best".Translate(), HasLogo = false,
                            ResultText = tableViewModel.InfoPlace2, ResultTextColor = restColor
                        });
                        state.TableIconName = "icon_mix.svg";
                        SKColor.TryParse("#97D9EC", out iconColor);
                        state.TableDescriptionText = "tabletype_mixdesc".Translate();
                    }
                    else
                    {
                        state.ResultSummaryItems.Add(new ResultSummaryItem
                        {
                            DescriptionText = "share_apnea_best".Translate(), HasLogo = false,
                            ResultText = tableViewModel.InfoPlace2, ResultTextColor = apneaBestColor
                        });
                        state.ResultSummaryItems.Add(new ResultSummaryItem
                        {
                            DescriptionText = "share_rest_best".Translate(), HasLogo = false,
                            ResultText = tableViewModel.InfoPlace1, ResultTextColor = restColor
                        });
                        state.TableIconName = "icon_co2.svg";
                        SKColor.TryParse("#88A2C5", out iconColor);
                        state.TableDescriptionText = "tabletype_co2desc".Translate();
                    }
                    // Split score view: the left half shows the longest apnea and the right half
                    // the shortest rest. Each half needs at least one interval of its type.
                    state.ScoreSectionText = "share_score_section_text".Translate();
                    state.ScoreSectionText2 = "share_score_section_text2".Translate();
                    state.ScoreSectionBestResult = GetMaxApnea(intervals);
                    state.ScoreSectionBestMinResult = GetMinRest(intervals);
                    state.ScoreSectionHasSplitView = true;
                    break;
                // Custom matches the CO2 mapping, with its own icon, colour and description.
                case TableType.Custom:
                    state.ResultSummaryItems.Add(new ResultSummaryItem
                    {
                        DescriptionText = "share_rounds".Translate(), HasLogo = true,
                        ResultText = tableViewModel.Data.Rounds.ToString(), ResultTextColor = SKColors.White
                    });
                    state.ResultSummaryItems.Add(new ResultSummaryItem
                    {
                        DescriptionText = "share_apnea_best".Translate(), HasLogo = false,
                        ResultText = tableViewModel.InfoPlace2, ResultTextColor = apneaBestColor
                    });
                    state.ResultSummaryItems.Add(new ResultSummaryItem
                    {
                        DescriptionText = "share_rest_best".Translate(), HasLogo = false,
                        ResultText = tableViewModel.InfoPlace1, ResultTextColor = restColor
                    });
                    state.DescriptionSectionHeightPercent = 0.32f;
                    state.DrawResultsSummarySection = true;
                    state.HasDescriptionSectionText = true;
                    state.ResultSummaryItemsCount = 3;
                    state.TableIconName = "icon_custom.svg";
                    SKColor.TryParse("#FAD383", out iconColor);
                    state.TableDescriptionText = "tabletype_customdesc".Translate();
                    state.ScoreSectionText = "share_score_section_text".Translate();
                    state.ScoreSectionText2 = "share_score_section_text2".Translate();
                    state.ScoreSectionBestResult = GetMaxApnea(intervals);
                    state.ScoreSectionBestMinResult = GetMinRest(intervals);
                    state.HasDescriptionSectionText = true;
                    state.ScoreSectionHasSplitView = true;
                    break;
                // Unknown types only get an icon, and every other setting keeps its default. The
                // description height is therefore zero, no text or summary row is drawn, and the
                // score section is not split.
                default:
                    state.TableIconName = "icon_mix.svg";
                    break;
            }
            // Assigned once after the switch, so each case only needs to set the local.
            state.IconColor = iconColor;
        }

        #region Setup
        
        /// <summary>
        /// Derives all layout coordinates from the fixed 500 pixel image and the prepared state,
        /// then creates a fresh surface to draw on.
        /// </summary>
        private static void Setup(Paints paints, ShareDataState state)
        {
            // HeaderPaint draws both the header and the score labels, so it takes the header
            // colour constant.
            SKColor.TryParse(ColorsConstants.ResultHeaderColor, out var headerColor);
            paints.HeaderPaint.Color = headerColor;

            resultViewWidth = 500;
            resultViewHeight = 500;
            
            // A 10% margin in total: 500 - 50 leaves 450 content pixels and 25 on each side, so
            // sectionsStartX is 25 and sectionsEndX is 475.
            contentViewWidth = (int)(resultViewWidth - (resultViewWidth *0.1));
            contentViewHeight = (int)(resultViewHeight - (resultViewHeight *0.1));
            sectionsStartX = (resultViewWidth - contentViewWidth) / 2;
            sectionsEndX = resultViewWidth - sectionsStartX;
            
            // The header band is 45 pixels tall and runs from y 25 to 70.
            headerSectionHeight = (int)(contentViewHeight * 0.1);
            headerSectionStartY = (resultViewHeight - contentViewHeight) / 2;
            headerSectionEndY = headerSectionStartY + headerSectionHeight;
            
            // At 0.32 the description band is about 144 pixels and runs from 70 to about 214. At
            // 0, as in the default case, it is empty.
            descriptionSectionHeight = (int)(contentViewHeight * state.DescriptionSectionHeightPercent);
            descriptionSectionStartY = headerSectionEndY;
            descriptionSectionEndY = descriptionSectionStartY + descriptionSectionHeight;
            
            if (state.DrawResultsSummarySection)
            {
                resultSummaryHeight = (int)(contentViewHeight * 0.1);
                resultSummaryStartY = descriptionSectionEndY;
                resultSummaryEndY = resultSummaryStartY + resultSummaryHeight;
            }
            
            // The score and footer heights derive from the content width, which equals the content
            // height here. That gives 157 and 90 pixels, so the score band ends at about 371 and
            // the footer at about 461.
            scoreSectionHeight = (int)(contentViewWidth * 0.35);
            scoreSectionStartY = descriptionSectionEndY;
            scoreSectionEndY = scoreSectionStartY + scoreSectionHeight;
            
            footerSectionHeight = (int)(contentViewWidth * 0.2);
            footerSectionStartY = scoreSectionEndY;
            footerSectionEndY = footerSectionStartY + footerSectionHeight;
            
            BackgroundStartColor = new SKColor(10, 50, 80);
            BackgroundEndColor = new SKColor(50, 130, 170);

            // Clear leaves the new canvas transparent until DrawBackground covers it.
            var surfaceInfo = new SKImageInfo(resultViewWidth, resultViewHeight, SKImageInfo.PlatformColorType,
                SKAlphaType.Premul);
            surface?.Dispose();
            surface = SKSurface.Create(surfaceInfo);
            canvas = surface.Canvas;
            canvas.Clear();
        }

        #endregion

        #region Drawings

        /// <summary>
        /// Fills the whole 500 by 500 image with the start colour. It must be drawn first, because
        /// later draws paint over it.
        /// </summary>
        private static void DrawBackground(Paints paints)
        {
            var posX = 0f;
            var posY = 0f;
            var background = new SKRect(posX, posY, posX + resultViewWidth, posY + resultViewHeight);
            paints.Paint.Color = BackgroundStartColor;
            canvas.DrawRect(background, paints.Paint);
        }

        /// <summary>
        /// Centres the header text between x 25 and 475, on a baseline at the band's middle, y 47.
        /// </summary>
        private static void DrawHeaderSection(string headerText, Paints paints)
        {
            DrawOneLineText(paints, headerText, paints.HeaderPaint, sectionsStartX, sectionsEndX, headerSectionStartY, headerSectionEndY);
        }

        /// <summary>
        /// Draws the tinted table icon and, for tables, the description text and the summary row,
        /// moving a shared vertical anchor down as each part is placed.
        /// </summary>
        private static void DrawDescriptionSection(Paints paints, ShareDataState state, bool isPersonalBest = false)
        {
            var resourceLoader = new ResourceLoader();
            // Anchor for the text rows, set at the band's middle minus 22: 70 + 72 - 22 = 120 at
            // 0.32.
            int iconStartY = descriptionSectionStartY + (descriptionSectionHeight / 2);
            iconStartY -= 22;

            using (var stream = resourceLoader.GetEmbeddedResourceStream(Assembly.GetAssembly(typeof(ResultDrawingHelper)), state.TableIconName))
            {
                using var svg = new SKSvg();
                svg.Load(stream);
                // Tables cap the icon at a third of the band height (144 / 3 = 48 pixels) and the
                // personal best at two thirds (96 pixels). Both are also capped at 30% of the
                // content width, which is 135.
                var coefficient = isPersonalBest ? 1.5f : 3;
                var width = Math.Min(contentViewWidth * 0.3f, descriptionSectionHeight/coefficient);
                int iconStartX = sectionsStartX + ((sectionsEndX - sectionsStartX) / 2);
                // The personal best icon is placed 20 pixels lower, since nothing else is drawn in
                // its band.
                var y = isPersonalBest? descriptionSectionStartY+20 : descriptionSectionStartY;
                
                // Scales the picture's larger side to width. For example, a 24 pixel square icon
                // at width 48 gets a scale of 2.
                var filterScale = width / Math.Max(svg.Picture.CullRect.Width, svg.Picture.CullRect.Height);

                // Scaling uses the pivot (iconStartX, y), which stays fixed: a picture point p
                // lands at pivot + scale * (p - pivot).
                SKMatrix matrix = SKMatrix.MakeScale(filterScale, filterScale, iconStartX, y);

                using (var paint = new SKPaint())
                {
                    // SrcIn with a solid colour paints IconColor wherever the icon has alpha,
                    // which tints the SVG one colour.
                    paint.ColorFilter = SKColorFilter.CreateBlendMode(state.IconColor, SKBlendMode.SrcIn);
                    canvas.DrawPicture(svg.Picture, ref matrix, paint);
                }
            }

            // The personal best image has no description text or summary row. Returning here also
            // leaves scoreSectionStartY unshifted.
            if (isPersonalBest)
            {
                return;
            }

            if (state.HasDescriptionSectionText)
            {
                // Falls back to a generic translated description when the table's own text is
                // blank.
                var descriptionText =
                    string.IsNullOrWhiteSpace(state.TableDescriptionText)
                        ? "share_table_description".Translate()
                        : state.TableDescriptionText;
                // The text row runs from y 120 to 150 and wraps to two lines when wider than 310
                // pixels (450 - 140). Afterwards the anchor moves 37 down, to 157.
                DrawMultilineText(paints, descriptionText, paints.DescriptionTextPaint, sectionsStartX, sectionsEndX, iconStartY, iconStartY + 30, contentViewWidth - 140);
                iconStartY += 37;
            }

            if (state.DrawResultsSummarySection)
            {
                int nameRowFromTopSpace = 20; // px
                // The summary row starts at 187. With three items each cell is (450 - 40) / 3 =
                // 136 pixels wide, starting at x 45, and labels and values divide at 187 + (214 +
                // 7 - 187) / 2 = 204.
                iconStartY += 30;
                // ResultSummaryItemsCount must be positive here; every case that enables the
                // summary sets it to 3.
                int cellWidth = (contentViewWidth - (nameRowFromTopSpace*2)) / state.ResultSummaryItemsCount;
                int sectionsStartDescriptionX = sectionsStartX + nameRowFromTopSpace;
                int sectionsMiddleDescriptionY = iconStartY + ((descriptionSectionEndY + 7 - iconStartY) / 2);
                // Moves the score section 20 pixels lower to clear the summary row. This relies on
                // Setup having reset it for this image.
                scoreSectionStartY += 20;
                foreach (var resultSummaryItem in state.ResultSummaryItems)
                {
                    // Labels are centred in their cell on a baseline of 195. Values use the band
                    // from 227 to 214, whose integer middle is 221, so each value sits below its
                    // label.
                    DrawOneLineText(paints, resultSummaryItem.DescriptionText, paints.SummaryTextPaint, sectionsStartDescriptionX, sectionsStartDescriptionX + cellWidth, iconStartY, sectionsMiddleDescriptionY);
                    // TextPaint's colour changes for each item and keeps the last item's colour
                    // afterwards.
                    paints.TextPaint.Color = resultSummaryItem.ResultTextColor;
                    DrawOneLineText(paints, resultSummaryItem.ResultText, paints.TextPaint, sectionsStartDescriptionX, sectionsStartDescriptionX+cellWidth, sectionsMiddleDescriptionY+23, descriptionSectionEndY);
                    sectionsStartDescriptionX += cellWidth;
                }
            }
        }

        /// <summary>
        /// Draws the score labels and values, either as two halves or as one centred large value.
        /// </summary>
        private static void DrawScoreSection(Paints paints, ShareDataState state)
        {
            if (state.ScoreSectionHasSplitView)
            {
                // Split view halves run from x 25 to 250 and from 250 to 475, with labels wrapped
                // at (450 - 80) / 2 = 185 pixels. After the summary shift, the labels sit in the
                // band from 254 to 294 and the values are centred between 329 and about 371.
                int middleDrawingX = resultViewWidth / 2;
                scoreSectionStartY += 20;
                DrawMultilineText(paints, state.ScoreSectionText, paints.HeaderPaint, sectionsStartX, middleDrawingX, scoreSectionStartY, scoreSectionStartY + 40, (contentViewWidth - 80) / 2);
                DrawMultilineText(paints, state.ScoreSectionText2, paints.HeaderPaint, middleDrawingX, sectionsEndX, scoreSectionStartY, scoreSectionStartY + 40, (contentViewWidth - 80) / 2);
                
                scoreSectionStartY += 75;
                DrawOneLineText(paints, state.ScoreSectionBestResult, paints.ScoreSectionPaint, sectionsStartX, middleDrawingX, scoreSectionStartY,scoreSectionEndY);
                DrawOneLineText(paints, state.ScoreSectionBestMinResult, paints.ScoreSectionPaint, middleDrawingX, sectionsEndX, scoreSectionStartY, scoreSectionEndY);
            }
            else
            {
                // Single view: the label band runs from 10 to 50 below the section start, then the
                // value sits 84 lower with the band end pushed 40 down. For the personal best, a
                // start of 214 gives a label baseline of 244 and a value centred between 298 and
                // about 411.
                DrawOneLineText(paints, state.ScoreSectionText, paints.HeaderPaint, sectionsStartX, sectionsEndX, scoreSectionStartY + 10, scoreSectionStartY + 50);
                scoreSectionStartY += 84;
                scoreSectionEndY +=  40;
                DrawOneLineText(paints, state.ScoreSectionBestResult, paints.ScoreSectionPaintBig, sectionsStartX, sectionsEndX, scoreSectionStartY,scoreSectionEndY);
            }
        }

        /// <summary>
        /// Draws the app logo from an embedded SVG, tinted white and centred near the top of the
        /// footer band.
        /// </summary>
        private static void DrawFooterSection()
        {
            var resourceLoader = new ResourceLoader();
            using (var stream = resourceLoader.GetEmbeddedResourceStream(Assembly.GetAssembly(typeof(ResultDrawingHelper)), "STAmina_logo.svg"))
            {
                using var svg = new SKSvg();
                svg.Load(stream);

                // The logo's larger side is 28% of the content width, 126 pixels.
                var width = (float)(contentViewWidth * 0.28);

                var scale = width / Math.Max(svg.Picture.CullRect.Width, svg.Picture.CullRect.Height);
                
                // Centres the scaled logo width between x 25 and 475: 225 minus half the scaled
                // width, plus 25.
                var iconStartX   = (((sectionsEndX - sectionsStartX ) / 2) - (svg.Picture.CullRect.Width * scale / 2)) + sectionsStartX;
                // The logo's top edge is 55 pixels into the footer, at about y 426.
                var iconStartY   = footerSectionStartY + 55;

                // PostConcat puts the translation after the scale, so the logo is scaled about the
                // origin and then its origin moves to (iconStartX, iconStartY).
                var matrixScale = SKMatrix.MakeScale(scale, scale, 0, 0);
                var matrixTranslate = SKMatrix.MakeTranslation(iconStartX, iconStartY);
                SKMatrix.PostConcat(ref matrixScale, matrixTranslate);
                using (var paint = new SKPaint())
                {
                    paint.ColorFilter = SKColorFilter.CreateBlendMode(SKColors.White, SKBlendMode.SrcIn);
                    canvas.DrawPicture(svg.Picture, ref matrixScale, paint);
                }
            }

        }

        /// <summary>
        /// Encodes the current surface as PNG and copies the encoded data into a new byte array for
        /// the caller.
        /// </summary>
        private static byte[] CreateFile()
        {
            using var image = surface.Snapshot();
            using SKData data = image.Encode(SKEncodedImageFormat.Png, 90);
            using var stream = new MemoryStream();
            data.SaveTo(stream);

            return stream.ToArray();
        }

        /// <summary>
        /// Centres one line of text. The path is exactly as long as the measured text, inset
        /// equally from both ends, with its y at the integer middle of startY and endY. Example:
        /// 200 pixels of text between 25 and 475 runs from 150 to 350. Text wider than the span
        /// gives a negative inset, so the path reaches past both ends.
        /// </summary>
        private static void DrawOneLineText(Paints paints, string text, SKPaint paint ,int startX, int endX, int startY, int endY)
        {
            var textWidth = paint.MeasureText(text);
            using var path = new SKPath();
            var whitespaceWidth = (endX - startX - textWidth) / 2;
            path.MoveTo(startX + whitespaceWidth, startY + ((endY - startY) / 2));
            path.LineTo(endX - whitespaceWidth, startY + ((endY - startY) / 2));
            canvas.DrawTextOnPath(text, path, 0, 0, paint);
            canvas.DrawPath(path, paints.HeaderPaint);
        }

		/// <summary>
		/// Draws the text as one line, or as two when its measured width exceeds maxWidth, each
		/// line padded with a space on both sides. Lines run from startX to endX, the first at the
		/// middle of startY and endY. Each following line sits lower by HeaderPaint's text size,
		/// whatever paint draws it.
		/// </summary>
		private static void DrawMultilineText(Paints paints, string text, SKPaint paint, int startX, int endX, int startY, int endY, int maxWidth)
        {
            var textWidth = paint.MeasureText(text);
            var middlePosition = text.Length / 2;
            var part1 = string.Empty;
            var part2 = string.Empty;
            var textsToDraw = new string[0];
            if (textWidth > maxWidth)
            {
                // Splits at the last whitespace at or before the middle character. For "ab cd ef"
                // the middle index 4 walks back to the space at 2, giving "ab " and "cd ef". Text
                // this wide must contain whitespace at or before that point.
                while (!char.IsWhiteSpace(text[middlePosition]))
                {
                    middlePosition--;
                }

                part1 = text.Substring(0, middlePosition + 1);
                part2 = text.Substring(middlePosition + 1);
                textsToDraw = new[] { WrapInSpaces(part1), WrapInSpaces(part2)};
            }
            else
            {
                textsToDraw = new[] {WrapInSpaces(text)};
                resultSummaryStartY -= 40;
            }

            int lineHeight = 0;
            foreach (var item in textsToDraw)
            {
                textWidth = paint.MeasureText(item);

                using var path = new SKPath();
                var posXstart = startX;
                var posYStart = startY + lineHeight +  ((endY - startY) / 2);
                var posXend = endX;
                var posYend = startY + lineHeight + ((endY - startY) / 2);
                path.MoveTo(posXstart, posYStart);
                path.LineTo(posXend, posYend);
                Console.WriteLine($"{posXstart}-{posYStart} : {posXend}-{posYend}"); 
                canvas.DrawTextOnPath(item, path, 0, 0, paint);
                canvas.DrawPath(path, paint);
                lineHeight += (int)paints.HeaderPaint.TextSize;
            }
        }
        
        /// <summary>
        /// Adds one space on each side of the value.
        /// </summary>
        private static string WrapInSpaces(string value) => $" {value} ";

        #endregion
    }

    /// <summary>
    /// One cell of the summary row: a label on top and a value below it in ResultTextColor.
    /// </summary>
    public class ResultSummaryItem
    {
        public bool HasLogo { get; set; }
        public String DescriptionText { get; set; }
        public String ResultText { get; set; }
        public SKColor ResultTextColor { get; set; }
    }

    /// <summary>
    /// Per-image settings filled by a Prepare method and read by Setup and the Draw methods; each
    /// image gets a new instance. ResultSummaryItemsCount sets the divisor for the cell width and
    /// is kept equal to the number of ResultSummaryItems.
    /// </summary>
    public class ShareDataState
    {
        public string TableIconName { get; set; }
        public string TableDescriptionText { get; set; }
        public List<ResultSummaryItem> ResultSummaryItems { get; set; } = new List<ResultSummaryItem>();
        public float DescriptionSectionHeightPercent { get; set; }
        public bool HasDescriptionSectionText { get; set; }
        public bool DrawResultsSummarySection { get; set;}
        public int ResultSummaryItemsCount { get; set; }
        public string ScoreSectionText { get; set; }
        public string ScoreSectionText2 { get; set; }
        public string ScoreSectionBestResult { get; set; }
        public string ScoreSectionBestMinResult { get; set; }
        public bool ScoreSectionHasSplitView { get; set; }
        public SKColor IconColor { get; set; }
    }
}
