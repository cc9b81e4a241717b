/*
 * Plain settable data for a group: file name, title, show-items flag.
 */
namespace Ixneren.Wpf.Timelines.Entities
{
    public class TimelineItemsGroupEntity
    {
        public string Filename { get; set; }
        public string Title { get; set; }
        public bool ShowItems { get; set; }
    }
}
