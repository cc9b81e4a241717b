/*
 * Wraps a TimelineItem so that edits to Title, Date and Description write straight through to the
 * wrapped object and raise PropertyChanged. No copy is kept, so the wrapper and every holder of
 * the TimelineItem always see the same values.
 */
using System;
using Ixneren.Wpf.Timelines.CustomControls;

namespace Ixneren.Wpf.Timelines.Models
{
  public class TimelineItemModel : ModelBase
  {
    TimelineItem _timelineItem;

    public TimelineItemModel(TimelineItem timelineItem)
    {
      _timelineItem = timelineItem;
    }

    /// <summary>
    /// Returns the wrapped instance itself; MainViewModel matches models to timeline items by
    /// comparing these references.
    /// </summary>
    public TimelineItem timelineItem
    {
      get { return _timelineItem; }
    }

    public string Title
    {
      get { return _timelineItem.Title; }
      set
      {
        _timelineItem.Title = value;
        // Raised on every assignment, even when the value is unchanged.
        this.OnPropertyChanged("Title");
      }
    }

    public DateTime Date
    {
      get { return _timelineItem.Date; }
      set
      {
        _timelineItem.Date = value;
        this.OnPropertyChanged("Date");
      }
    }

    public string Description
    {
      get { return _timelineItem.Description; }
      set
      {
        _timelineItem.Description = value;
        this.OnPropertyChanged("Description");
      }
    }
  }
}
