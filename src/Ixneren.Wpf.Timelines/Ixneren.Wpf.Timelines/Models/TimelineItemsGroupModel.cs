/*
 * Wraps a group entity for binding. Setting Title only updates the entity and raises a change
 * notification. Setting ShowItems saves the whole group through TimelineData.SaveGroup and then
 * executes the update command passed to the constructor. Items is held here and is not persisted
 * by this class.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows;
using Ixneren.Wpf.Timelines.Entities;
using Ixneren.Wpf.Timelines.DAL;

namespace Ixneren.Wpf.Timelines.Models  
{
  public class TimelineItemsGroupModel : ModelBase
  {
    TimelineItemsGroupEntity _timelineItemsGroupEntity;
    List<TimelineItemModel> _items = new List<TimelineItemModel>();
    ICommand _update { get; set; }

    public TimelineItemsGroupModel(TimelineItemsGroupEntity timelineItemsGroupEntity, ICommand update)
    {
      _timelineItemsGroupEntity = timelineItemsGroupEntity;
      _update = update;
    }

    public TimelineItemsGroupEntity timelineItemsGroupEntity
    {
      get { return _timelineItemsGroupEntity; }
    }

    public string Title
    {
      get { return _timelineItemsGroupEntity.Title; }
      set
      {
        _timelineItemsGroupEntity.Title = value;
        this.OnPropertyChanged("Title");
      }
    }

    public bool ShowItems
    {
      get { return _timelineItemsGroupEntity.ShowItems; }
      set
      {
        _timelineItemsGroupEntity.ShowItems = value;
        string errorMessage;
        // The field is passed by ref so that a file name generated for an unsaved group is written
        // into the wrapped entity.
        bool success = TimelineData.SaveGroup(ref _timelineItemsGroupEntity, out errorMessage);
        if (!success)
        {
          MessageBox.Show(errorMessage, "Error");
          // On failure the update command is skipped, though the entity already holds the new
          // value.
          return;
        }
        if (_update != null)
        {
          _update.Execute(new object());
        }
      }
    }

    public List<TimelineItemModel> Items
    {
      get
      {
        return _items;
      }
      set
      {
        _items = value;
      }
    }

    public string Filename
    {
      get
      {
        return _timelineItemsGroupEntity.Filename;
      }
    }
  }
}
