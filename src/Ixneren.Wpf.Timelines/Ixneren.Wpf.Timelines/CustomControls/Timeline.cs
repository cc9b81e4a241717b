/*
 * Draws a timeline as a WPF element, with items laid out as boxes above a time bar according to
 * their dates. At the bottom are a year scale and a scroll-and-zoom bar. The bar's selection is
 * kept as start and end percentages of the full date span, and it decides which part of that span
 * fills the width. InitTimelineItems must run before rendering: it computes the date range,
 * prepares each item's formatted text and takes a date-sorted copy. It is called whenever the
 * TimelineItems property is replaced or its collection changes. OnRender draws everything and
 * stores each item's box and pointer rectangles, which the mouse handlers later hit-test for
 * highlighting, dragging the selection and running the add or edit commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Xml.Serialization;

namespace Ixneren.Wpf.Timelines.CustomControls
{
    public class Timeline : FrameworkElement
    {
        /// <summary>
        /// Size of every item box; its width also sets the title wrap width, the right margin in
        /// CalculateXPos and the control's MinWidth.
        /// </summary>
        private Size itemSize = new Size(160, 50);
        /// <summary>
        /// Earliest item date, or the widened bound for a single date; with lastDate it spans the
        /// whole timeline.
        /// </summary>
        private DateTime firstDate;
        private DateTime lastDate;
        /// <summary>
        /// lastDate minus firstDate, the divisor CalculateXPos uses to turn days into a fraction of
        /// the span.
        /// </summary>
        private TimeSpan timeSpan;
        /// <summary>
        /// Date-ordered list taken by InitTimelineItems; DrawItems lays items out in this order, so
        /// it decides which row each item lands in.
        /// </summary>
        private IEnumerable<TimelineItem> timelineItemsSorted;
        /// <summary>
        /// Selection handle inside the scroll bar, recomputed from the percentages on every render;
        /// the mouse handlers hit-test against the last drawn value.
        /// </summary>
        private Rect TimelineSelection;
        /// <summary>
        /// Distance from the press point to the selection's left edge, kept during a drag so the
        /// grip point stays under the pointer.
        /// </summary>
        private double dragStartXPosShiftToLeft;
        /// <summary>
        /// Distance from the press point to the selection's right edge, used the same way for
        /// right-edge and whole-selection drags.
        /// </summary>
        private double dragStartXPosShiftToRight;
        /// <summary>
        /// None means hovering only; the other values say which part of the selection a left-button
        /// drag moves.
        /// </summary>
        private enum dragMode { None, Left, Entire, Right };
        private dragMode currentTimelineSelectionDragMode;
        /// <summary>
        /// Item whose IsPointed flag is set, remembered so the flag can be cleared when the pointer
        /// moves off it or onto another item.
        /// </summary>
        private TimelineItem currentHighlightedTimelineItem;
        private CultureInfo cultureInfo = CultureInfo.GetCultureInfo("en-us");
        private Typeface typeface = new Typeface("Verdana");
        private FlowDirection flowDirection;
        /// <summary>
        /// Visible part of the full date span, as percentages from 0 to 100; both the scroll bar
        /// and CalculateXPos read these two values.
        /// </summary>
        private double TimelineSelectionStartPercent;
        private double TimelineSelectionEndPercent;
        
        /// <summary>
        /// The change callback re-subscribes to collection notifications and rebuilds the layout
        /// data whenever a new collection is assigned.
        /// </summary>
        private static readonly DependencyProperty TimelineItemsProperty =
             DependencyProperty.Register("TimelineItems", typeof(IEnumerable<TimelineItem>), typeof(Timeline), new PropertyMetadata(OnEventsChanged));

        public ObservableCollection<TimelineItem> TimelineItems
        {
            get { return (ObservableCollection<TimelineItem>)GetValue(TimelineItemsProperty); }
            set { SetValue(TimelineItemsProperty, value); }
        }

        /// <summary>
        /// Run on a double-click in empty space, with a new blank item as the parameter.
        /// </summary>
        private static readonly DependencyProperty AddItemCommandProperty = DependencyProperty.Register("AddItemCommand", typeof(ICommand), typeof(Timeline));
        /// <summary>
        /// Run on a double-click on an item's box or pointer, with that item as the parameter.
        /// </summary>
        private static readonly DependencyProperty EditItemCommandProperty = DependencyProperty.Register("EditItemCommand", typeof(ICommand), typeof(Timeline));
        
        public ICommand AddItemCommand
        {
            get { return (ICommand)GetValue(AddItemCommandProperty); }
            set { SetValue(AddItemCommandProperty, value); }
        }

        public ICommand EditItemCommand
        {
            get { return (ICommand)GetValue(EditItemCommandProperty); }
            set { SetValue(EditItemCommandProperty, value); }
        }

        /// <summary>
        /// Ties the control to a default style keyed by its own type.
        /// </summary>
        static Timeline()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Timeline), new FrameworkPropertyMetadata(typeof(Timeline)));
        }

        /// <summary>
        /// Rebuilds all layout data from TimelineItems and resets the selection to the full range.
        /// With no items, or a null collection, both bounds become the current time.
        /// </summary>
        public void InitTimelineItems()
        {
            if (TimelineItems != null && TimelineItems.Count > 0)
            {
                // Start from the extreme values so the first item replaces both bounds.
                firstDate = DateTime.MaxValue;
                lastDate = DateTime.MinValue;
                foreach (TimelineItem item in TimelineItems)
                {
                    if (item.Date < firstDate) { firstDate = item.Date; }
                    if (item.Date > lastDate) { lastDate = item.Date; }
                    // Title is bold 12-point text, capped at one box width and 16 pixels high so
                    // it fits on the box's first line.
                    item.ftTitle = new FormattedText(item.Title, cultureInfo, flowDirection, typeface, 12, Brushes.Black);
                    item.ftTitle.SetFontWeight(FontWeights.Bold);
                    item.ftTitle.MaxTextWidth = itemSize.Width;
                    item.ftTitle.MaxTextHeight = 16;
                    item.ftDate = new FormattedText(item.Date.ToShortDateString(), cultureInfo, flowDirection, typeface, 10, Brushes.Black);
                    item.ftDate.SetFontWeight(FontWeights.Bold);
                    // Description gets the lines below the date, capped at 26 pixels high and 2
                    // pixels narrower than the box.
                    item.ftDescription = new FormattedText(item.Description, cultureInfo, flowDirection, typeface, 10, Brushes.Black);
                    item.ftDescription.MaxTextWidth = itemSize.Width - 2;
                    item.ftDescription.MaxTextHeight = 26;
                }
                // Also true when several items share one date; a zero span would leave nothing to
                // scale by. Example: a single item gives a 730-day range with the item in the
                // middle.
                if (firstDate == lastDate) // only one event
                {
                    // Checking the distance first keeps AddDays(-365) from going below
                    // DateTime.MinValue; near that bound the range is clamped instead.
                    if (firstDate.Subtract(DateTime.MinValue).Days > 365)
                    {
                        firstDate = firstDate.AddDays(-365);
                    }
                    else
                    {
                        firstDate = DateTime.MinValue;
                    }

                    // Same guard on the upper side against DateTime.MaxValue.
                    if (DateTime.MaxValue.Subtract(lastDate).Days > 365)
                    {
                        lastDate = lastDate.AddDays(365);
                    }
                    else
                    {
                        lastDate = DateTime.MaxValue;
                    }
                }
            }
            else
            {
                firstDate = DateTime.Now;
                lastDate = DateTime.Now;
            }
            timeSpan = lastDate.Subtract(firstDate);
            timelineItemsSorted = TimelineItems != null ? TimelineItems.OrderBy(c => c.Date).ToList() : null;

            // Selection returns to the whole span; the handle's X, Y and Width are filled in
            // during rendering, and only its 15-pixel height matches the scroll bar here.
            TimelineSelectionStartPercent = 0;
            TimelineSelectionEndPercent = 100;
            TimelineSelection = new Rect(0, 0, 0, 15);
        }

        /// <summary>
        /// Drawing order sets stacking: the border is the background, and items come last so their
        /// pointers overlay the time bar.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);
            DrawBorder(dc);
            DrawTimeBar(dc);
            DrawScrollAndZoomBar(dc);
            if (TimelineItems != null)
            {
                DrawItems(dc);
            }
        }

        /// <summary>
        /// Fills the whole control with a vertical gradient from top to bottom and a 1-pixel black
        /// outline.
        /// </summary>
        private void DrawBorder(DrawingContext dc)
        {
            Rect border = new Rect(new Point(0, 0), new Size(ActualWidth, ActualHeight));

            LinearGradientBrush gb = new LinearGradientBrush();
            gb.StartPoint = new Point(0, 0);
            gb.EndPoint = new Point(0, 1);
            gb.GradientStops.Add(new GradientStop(Colors.DarkSeaGreen, 0.0));
            gb.GradientStops.Add(new GradientStop(Colors.WhiteSmoke, 1.0));

            dc.DrawRectangle(gb, new Pen(new SolidColorBrush(Colors.Black), 1), border);
        }

        /// <summary>
        /// Works in two passes: it first assigns every item a box position, then draws the visible
        /// ones. Rows stack upward from 125 pixels above the bottom, each 55 pixels higher.
        /// rightMostPosOfEventsInRows holds, for each row, the x just past its last box plus a
        /// 5-pixel gap.
        /// </summary>
        private void DrawItems(DrawingContext dc)
        {
            Pen penRectangle = new Pen(new SolidColorBrush(Colors.DarkGray), 2);
            Pen penHighlight = new Pen(new SolidColorBrush(Colors.Green), 2);
            Pen penRect;
            LinearGradientBrush gb = new LinearGradientBrush();
            gb.StartPoint = new Point(0, 0);
            gb.EndPoint = new Point(0, 1);
            gb.GradientStops.Add(new GradientStop(Colors.LightGray, 1.0));
            gb.GradientStops.Add(new GradientStop(Colors.WhiteSmoke, 0.0));
            double xPos = 0;
            double yPos = 0;
            List<double> rightMostPosOfEventsInRows = new List<double>();
            int currentRow = 0;

            // Init columns
            if (timelineItemsSorted != null)
            {
                foreach (TimelineItem ev in timelineItemsSorted)
                {
                    xPos = CalculateXPos(ev.Date);
                    yPos = ActualHeight - itemSize.Height - 75;
                    currentRow = 0;
                    // An item goes into the lowest row whose last box ends before its x. Example:
                    // with 160-wide boxes, an item at 0 takes row 0 and sets 165. An item at 100
                    // moves up to row 1, and an item at 200 returns to row 0.
                    foreach (double rightMostPos in rightMostPosOfEventsInRows)
                    {
                        if (xPos > rightMostPos)
                        {
                            break;
                        }
                        yPos -= itemSize.Height + 5;
                        currentRow += 1;
                    }
                    // No existing row had room, so a new top row is opened.
                    if (currentRow + 1 > rightMostPosOfEventsInRows.Count)
                    {
                        rightMostPosOfEventsInRows.Add(xPos + itemSize.Width + 5);
                    }
                    else
                    {
                        rightMostPosOfEventsInRows[currentRow] = xPos + itemSize.Width + 5;
                    }
                    // Shifted 5 pixels right for the margin; the int casts put the box on whole
                    // pixels.
                    ev.Rect = new Rect(new Point((int)xPos + 5, (int)yPos), itemSize);
                }

                // Draw events
                foreach (TimelineItem ev in timelineItemsSorted.OrderBy(c => c.Rect.Y))
                {
                    // Draws only boxes that overlap the control horizontally; dates outside the
                    // selection get x values off either side.
                    if (ev.Rect.X + itemSize.Width > 0 & ev.Rect.X < ActualWidth)
                    {
                        if (ev.IsPointed)
                        {
                            penRect = penHighlight;
                        }
                        else
                        {
                            penRect = penRectangle;
                        }
                        dc.DrawRoundedRectangle(gb, penRect, ev.Rect, 3, 3);
                        // Title, date and description sit at offsets 0, 14 and 26 inside the box.
                        dc.DrawText(ev.ftTitle, new Point(ev.Rect.X + 2, ev.Rect.Y));
                        dc.DrawText(ev.ftDate, new Point(ev.Rect.X + 2, ev.Rect.Y + 14));
                        dc.DrawText(ev.ftDescription, new Point(ev.Rect.X + 2, ev.Rect.Y + 26));
                        // Zero-width rectangle from the box's bottom centre down to the top of the
                        // time bar, 45 pixels above the bottom. The pen makes it visible as a
                        // line, and EventHit also tests it.
                        ev.Pointer = new Rect(ev.Rect.X + itemSize.Width / 2, ev.Rect.Y + itemSize.Height, 0, ActualHeight - ev.Rect.Y - itemSize.Height - 45);
                        dc.DrawRectangle(gb, penRect, ev.Pointer);
                    }
                }
            }
        }

        /// <summary>
        /// Maps a date to the box x before the 5-pixel shift. It subtracts the days hidden left of
        /// the selection, divides by the visible days, and scales to the width minus one box and
        /// margins so a box at the end still fits. Example: span 1000 days, selection 0–50, width
        /// 1170, date 250 days in: 250/1000*1000/50*100 = 500.
        /// </summary>
        private double CalculateXPos(DateTime dateTime)
        {
            return (dateTime.Subtract(firstDate).TotalDays - timeSpan.TotalDays * TimelineSelectionStartPercent / 100) / timeSpan.TotalDays * (ActualWidth - itemSize.Width - 10) / (TimelineSelectionEndPercent - TimelineSelectionStartPercent) * 100;
        }

        /// <summary>
        /// Band 20 pixels high, 25 to 45 pixels above the bottom and inset 5 on each side; year
        /// labels are drawn inside it.
        /// </summary>
        private void DrawTimeBar(DrawingContext dc)
        {
            Pen penRectangle = new Pen(new SolidColorBrush(Colors.DarkGray), 1);
            Rect bar = new Rect(new Point(5, ActualHeight - 45), new Size(ActualWidth - 10, 20));
            dc.DrawRoundedRectangle(new SolidColorBrush(Colors.LightGray), penRectangle, bar, 3, 3);
        }

        /// <summary>
        /// The track runs along the bottom 20 pixels. The handle's edges are the percentages
        /// applied to the track width (ActualWidth - 10) plus the 5-pixel margin. Example: width
        /// 210 with selection 25–75 puts the handle from 55 to 155.
        /// </summary>
        private void DrawScrollAndZoomBar(DrawingContext dc)
        {
            Pen penRectangle = new Pen(new SolidColorBrush(Colors.DarkGray), 1);
            Brush fillBrush = new SolidColorBrush(Colors.WhiteSmoke);
            Rect border = new Rect(new Point(5, ActualHeight - 20), new Size(ActualWidth - 10, 15));
            dc.DrawRoundedRectangle(new SolidColorBrush(Colors.LightGray), penRectangle, border, 3, 3);
            TimelineSelection.X = TimelineSelectionStartPercent * (ActualWidth - 10) / 100 + 5;
            TimelineSelection.Y = ActualHeight - 20;
            TimelineSelection.Width = TimelineSelectionEndPercent * (ActualWidth - 10) / 100 - TimelineSelection.X + 5;
            dc.DrawRoundedRectangle(fillBrush, penRectangle, TimelineSelection, 3, 3);
            // The dots sit 8 pixels inside each end and mark the 20-pixel resize zones the mouse
            // handlers use.
            dc.DrawEllipse(new SolidColorBrush(Colors.DarkGray), penRectangle, new Point(TimelineSelection.X + 8, TimelineSelection.Y + 7.5), 3, 3);
            dc.DrawEllipse(new SolidColorBrush(Colors.DarkGray), penRectangle, new Point(TimelineSelection.X + TimelineSelection.Width - 8, TimelineSelection.Y + 7.5), 3, 3);

            // Draw Years
            DateTime currentDateTime = new DateTime(firstDate.Year, 1, 1);
            // Uses the same mapping as item boxes, shifted toward the middle of the box, so labels
            // line up near the pointers of items with those dates.
            double xPos = CalculateXPos(currentDateTime) + itemSize.Width / 2 - 10;
            double lastPosition = -35;
            // Stops once a label would pass the right edge, or a year before DateTime.MaxValue so
            // AddYears cannot overflow.
            while (xPos + 35 < ActualWidth & currentDateTime < DateTime.MaxValue.AddYears(-1))
            {
                // Skips labels left of the margin or within 35 pixels of the previous one, so
                // years thin out when zoomed out. The initial -35 lets the first label through.
                if (xPos > 5 & xPos - lastPosition > 35) //35 Width of "2015" text
                {
                    FormattedText ftYear = new FormattedText(currentDateTime.Year.ToString(), cultureInfo, flowDirection, typeface, 10, Brushes.Black);
                    dc.DrawText(ftYear, new Point(xPos, ActualHeight - 40));
                    lastPosition = xPos;
                }
                currentDateTime = currentDateTime.AddYears(1);
                xPos = CalculateXPos(currentDateTime) + itemSize.Width / 2 - 10;
            }
        }

        /// <summary>
        /// A press on the selection handle chooses the drag mode, while a double-click on it resets
        /// to the full range. Outside the handle only double-clicks act: on an item they run
        /// EditItemCommand, and on empty space AddItemCommand with a new item dated now.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (TimelineSelection.Contains(e.GetPosition(this)))
            {
                if (e.ClickCount > 1)
                {
                    TimelineSelectionStartPercent = 0;
                    TimelineSelectionEndPercent = 100;
                    this.InvalidateVisual();
                }
                else
                {
                    dragStartXPosShiftToLeft = e.GetPosition(this).X - TimelineSelection.X;
                    dragStartXPosShiftToRight = TimelineSelection.X + TimelineSelection.Width - e.GetPosition(this).X;
                    // The left zone is tested first, so on a handle narrower than 40 pixels, where
                    // the zones overlap, the left edge wins.
                    if (e.GetPosition(this).X - TimelineSelection.X < 20)
                    {
                        currentTimelineSelectionDragMode = dragMode.Left;
                    }
                    else if (TimelineSelection.Width - dragStartXPosShiftToLeft < 20)
                    {
                        currentTimelineSelectionDragMode = dragMode.Right;
                    }
                    else
                    {
                        currentTimelineSelectionDragMode = dragMode.Entire;
                    }
                }
            }
            else if (e.ClickCount > 1) // Event hit
            {
                var item = EventHit(new Point(e.GetPosition(this).X, e.GetPosition(this).Y));
                if (item != null)
                {
                    if (EditItemCommand != null)
                    {
                        EditItemCommand.Execute(item);
                    }
                }
                else //Doubleclick on empty
                {
                    var newItem = new TimelineItem();
                    newItem.Date = DateTime.Now;
                    newItem.Title = string.Empty;
                    newItem.Description = string.Empty;
                    if (AddItemCommand != null)
                    {
                        AddItemCommand.Execute(newItem);
                    }
                }
            }
            e.Handled = true;
        }

        /// <summary>
        /// Returns the first item, in collection order rather than date order, whose box or pointer
        /// from the last draw contains the point. Returns null if the collection is null or nothing
        /// is hit.
        /// </summary>
        private TimelineItem EventHit(Point point)
        {
            if (TimelineItems == null)
            {
                return null;
            }
            foreach (var item in TimelineItems)
            {
                if (item.Rect.Contains(point) || item.Pointer.Contains(point))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Without a drag, it sets cursor feedback and the hover highlight. During a drag, it
        /// converts the pointer x back into percentages, inverting the handle formula by removing
        /// the grip offset and the 5-pixel margin and dividing by the track width.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            switch (currentTimelineSelectionDragMode)
            {
                case dragMode.None:
                    if (TimelineSelection.Contains(e.GetPosition(this)))
                    {
                        Point position = e.GetPosition(this);
                        // Within 20 pixels of either end shows the resize cursor; the middle shows
                        // the scroll cursor.
                        if (position.X - TimelineSelection.X < 20 | TimelineSelection.X + TimelineSelection.Width - e.GetPosition(this).X < 20)
                        {
                            // OverrideCursor applies to the whole application, which is why
                            // leaving the selection or the control sets it back to null.
                            Mouse.OverrideCursor = Cursors.SizeWE;
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.ScrollWE;
                        }
                    }
                    else
                    {
                        Mouse.OverrideCursor = null;
                    }

                    // Highlight when a Timeline item is hit
                    var currentHitTimelineItem = EventHit(new Point(e.GetPosition(this).X, e.GetPosition(this).Y));
                    if (currentHitTimelineItem != null)
                    {
                        currentHitTimelineItem.IsPointed = true;
                        // Repaints only when the highlighted item changes, not on every move over
                        // the same item.
                        if (currentHitTimelineItem != currentHighlightedTimelineItem)
                        {
                            if (currentHighlightedTimelineItem != null)
                            {
                                currentHighlightedTimelineItem.IsPointed = false;
                            }
                            currentHighlightedTimelineItem = currentHitTimelineItem;
                            this.InvalidateVisual();
                        }
                    }
                    else if (currentHighlightedTimelineItem != null)
                    {
                        currentHighlightedTimelineItem.IsPointed = false;
                        currentHighlightedTimelineItem = null;
                        this.InvalidateVisual();
                    }
                    break;

                case dragMode.Left:
                    TimelineSelectionStartPercent = (e.GetPosition(this).X - dragStartXPosShiftToLeft - 5) * 100 / (ActualWidth - 10);
                    // Keeps the start at least 10 percentage points below the end, so the handle
                    // cannot collapse past its grips.
                    TimelineSelectionStartPercent = TimelineSelectionStartPercent + 10 > TimelineSelectionEndPercent ? TimelineSelectionEndPercent - 10 : TimelineSelectionStartPercent;
                    TimelineSelectionStartPercent = TimelineSelectionStartPercent < 0 ? 0 : TimelineSelectionStartPercent;
                    TimelineSelectionEndPercent = TimelineSelectionEndPercent > 100 ? 100 : TimelineSelectionEndPercent;
                    this.InvalidateVisual();
                    break;

                case dragMode.Right:
                    TimelineSelectionEndPercent = (e.GetPosition(this).X + dragStartXPosShiftToRight - 5) * 100 / (ActualWidth - 10);
                    // Keeps the end at least 10 points above the start before the 100 clamp.
                    TimelineSelectionEndPercent = TimelineSelectionEndPercent - 10 < TimelineSelectionStartPercent ? TimelineSelectionStartPercent + 10 : TimelineSelectionEndPercent;
                    TimelineSelectionStartPercent = TimelineSelectionStartPercent < 0 ? 0 : TimelineSelectionStartPercent;
                    TimelineSelectionEndPercent = TimelineSelectionEndPercent > 100 ? 100 : TimelineSelectionEndPercent;
                    this.InvalidateVisual();
                    break;

                case dragMode.Entire:
                    TimelineSelectionStartPercent = (e.GetPosition(this).X - dragStartXPosShiftToLeft - 5) * 100 / (ActualWidth - 10);
                    TimelineSelectionEndPercent = (e.GetPosition(this).X + dragStartXPosShiftToRight - 5) * 100 / (ActualWidth - 10);
                    // When the moved selection passes an edge, the other end is shifted back by
                    // the overflow so the width holds. Example: a 30-point selection dragged to
                    // 80–110 becomes 70–110, then 70–100.
                    TimelineSelectionStartPercent = TimelineSelectionEndPercent > 100 ? TimelineSelectionStartPercent - (TimelineSelectionEndPercent - 100) : TimelineSelectionStartPercent;
                    TimelineSelectionEndPercent = TimelineSelectionStartPercent < 0 ? TimelineSelectionEndPercent - (TimelineSelectionStartPercent) : TimelineSelectionEndPercent;
                    TimelineSelectionStartPercent = TimelineSelectionStartPercent < 0 ? 0 : TimelineSelectionStartPercent;
                    TimelineSelectionEndPercent = TimelineSelectionEndPercent > 100 ? 100 : TimelineSelectionEndPercent;
                    this.InvalidateVisual();
                    break;

                default:
                    break;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Returning to None makes OnMouseMove go back to hover handling.
        /// </summary>
        private void TimelineSelectionDraggingEnded()
        {
            currentTimelineSelectionDragMode = dragMode.None;
        }

        /// <summary>
        /// Releasing the button ends any selection drag.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            TimelineSelectionDraggingEnded();
            e.Handled = true;
        }

        /// <summary>
        /// Leaving the control also ends a drag and clears the application-wide cursor set during
        /// hover.
        /// </summary>
        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            TimelineSelectionDraggingEnded();
            Mouse.OverrideCursor = null;
            e.Handled = true;
        }

        /// <summary>
        /// Moves the CollectionChanged handler from the old collection to the new one, so later
        /// adds and removes also rebuild the layout. It then reinitialises, redraws and sets
        /// MinWidth to two box widths plus 20.
        /// </summary>
        public static void OnEventsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= ((Timeline)d).OnTimelineItemsCollectionChanged;
            }
            if (e.NewValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += ((Timeline)d).OnTimelineItemsCollectionChanged;
            }
            ((Timeline)d).InitTimelineItems();
            ((Timeline)d).InvalidateVisual(); //redraw
            ((Timeline)d).MinWidth = 2 * ((Timeline)d).itemSize.Width + 20; //At least two Items must be visible
        }

        /// <summary>
        /// Any change to the collection rebuilds everything, which also resets the selection to the
        /// full range.
        /// </summary>
        private void OnTimelineItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            InitTimelineItems();
            InvalidateVisual(); //redraw
        }
    }
}
