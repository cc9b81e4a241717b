/*
 * Holds one timeline entry: its date, title and description, plus layout rectangles, a pointed
 * flag and FormattedText objects stored alongside it. All members are plain settable properties
 * with no change notification; TimelineItemModel wraps an instance to add notification.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Ixneren.Wpf.Timelines.CustomControls
{
    public class TimelineItem
    {
        public int ItemId { get; set; }
        public DateTime Date { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public Rect Rect { get; set; }
        public Rect Pointer { get; set; }
        public bool IsPointed { get; set; }
        public FormattedText ftTitle { get; set; }
        public FormattedText ftDate { get; set; }
        public FormattedText ftDescription { get; set; }
    }
}
