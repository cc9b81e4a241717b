/*
 * Drives the main window: it reads groups and their items through TimelineData, wraps them in
 * models, and flattens the items of visible groups into Items for the timeline. Commands open
 * popups by setting TimelineItemsGroupModel or TimelineItemModel and an IsOpen flag. Save, delete
 * and cancel close the popup and then either reload everything from TimelineData or rebuild Items.
 * Edit popups receive the same model instances held in ItemsGroups, so cancelling discards their
 * changes by reloading from storage rather than by copying state back.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Ixneren.Wpf.Timelines.CustomControls;
using Ixneren.Wpf.Timelines.DAL;
using Ixneren.Wpf.Timelines.Entities;
using Ixneren.Wpf.Timelines.Models;

namespace Ixneren.Wpf.Timelines.ViewModels
{
  public class MainViewModel : ViewModelBase
  {
    ObservableCollection<TimelineItemsGroupModel> _itemsGroups;
    /// <summary>
    /// Group that new items are added to, and whose filename is kept across reloads by the cancel
    /// commands.
    /// </summary>
    TimelineItemsGroupModel _selectedItemsGroup;
    /// <summary>
    /// Group shown in the properties popup: either a new unsaved model or the same instance as
    /// SelectedItemsGroup.
    /// </summary>
    TimelineItemsGroupModel _timelineItemsGroupModel;
    /// <summary>
    /// Item shown in the properties popup: a new wrapper not yet in any group, or an existing model
    /// from ItemsGroups.
    /// </summary>
    TimelineItemModel _timelineItemModel;
    /// <summary>
    /// Always replaced as a whole, never changed in place.
    /// </summary>
    ObservableCollection<TimelineItem> _items;
    bool _aboutIsOpen;
    bool _groupPropertiesIsOpen;
    bool _deleteGroupIsOpen;
    bool _itemPropertiesIsOpen;
    /// <summary>
    /// Handed to every group model created here; executing it rebuilds Items.
    /// </summary>
    ICommand _update;

    public MainViewModel()
    {
      // Must be assigned before LoadGroups below, because each group model is constructed with it.
      _update = new RelayCommand(RefreshItems);
      AddTimelineItemsGroupCommand = new RelayCommand(AddTimelineItemsGroup);
      EditTimelineItemsGroupCommand = new RelayCommand(EditTimelineItemsGroup);
      SaveTimelineItemsGroupCommand = new RelayCommand(SaveTimelineItemsGroup);
      CancelTimelineItemsGroupCommand = new RelayCommand(CancelTimelineItemsGroup);
      DeleteTimelineItemsGroupCommand = new RelayCommand(DeleteTimelineItemsGroup);
      ConfirmDeleteTimelineItemsGroupCommand = new RelayCommand(ConfirmDeleteTimelineItemsGroup);
      CancelDeleteTimelineItemsGroupCommand = new RelayCommand(() => DeleteGroupIsOpen = false);
      // The command parameter is the TimelineItem that the new model will wrap.
      AddTimelineItemCommand = new RelayCommand<TimelineItem>(AddTimelineItem);
      EditTimelineItemCommand = new RelayCommand<TimelineItem>(EditTimelineItem);
      SaveTimelineItemCommand = new RelayCommand(SaveTimelineItem);
      DeleteTimelineItemCommand = new RelayCommand(DeleteTimelineItem);
      CancelTimelineItemCommand = new RelayCommand(CancelTimelineItem);
      AboutTimelinesCommand = new RelayCommand(() => AboutIsOpen = true);
      LoadGroups(null);
    }

    public ICommand AddTimelineItemsGroupCommand { get; private set; }
    public ICommand EditTimelineItemsGroupCommand { get; private set; }
    public ICommand SaveTimelineItemsGroupCommand { get; private set; }
    public ICommand CancelTimelineItemsGroupCommand { get; private set; }
    public ICommand DeleteTimelineItemsGroupCommand { get; private set; }
    public ICommand ConfirmDeleteTimelineItemsGroupCommand { get; private set; }
    public ICommand CancelDeleteTimelineItemsGroupCommand { get; private set; }
    public ICommand AddTimelineItemCommand { get; private set; }
    public ICommand EditTimelineItemCommand { get; private set; }
    public ICommand SaveTimelineItemCommand { get; private set; }
    public ICommand DeleteTimelineItemCommand { get; private set; }
    public ICommand CancelTimelineItemCommand { get; private set; }
    public ICommand AboutTimelinesCommand { get; private set; }

    public ObservableCollection<TimelineItemsGroupModel> ItemsGroups
    {
      get { return _itemsGroups; }
      set
      {
        _itemsGroups = value;
        this.OnPropertyChanged("ItemsGroups");
      }
    }

    public TimelineItemsGroupModel SelectedItemsGroup
    {
      get { return _selectedItemsGroup; }
      set
      {
        _selectedItemsGroup = value;
        this.OnPropertyChanged("SelectedItemsGroup");
      }
    }

    public TimelineItemsGroupModel TimelineItemsGroupModel
    {
      get { return _timelineItemsGroupModel; }
      set
      {
        _timelineItemsGroupModel = value;
        this.OnPropertyChanged("TimelineItemsGroupModel");
      }
    }

    public TimelineItemModel TimelineItemModel
    {
      get { return _timelineItemModel; }
      set
      {
        _timelineItemModel = value;
        this.OnPropertyChanged("TimelineItemModel");
      }
    }

    public ObservableCollection<TimelineItem> Items
    {
      get { return _items; }
      set
      {
        _items = value;
        this.OnPropertyChanged("Items");
      }
    }

    public bool AboutIsOpen
    {
      get { return _aboutIsOpen; }
      set
      {
        _aboutIsOpen = value;
        this.OnPropertyChanged("AboutIsOpen");
      }
    }

    public bool GroupPropertiesIsOpen
    {
      get { return _groupPropertiesIsOpen; }
      set
      {
        _groupPropertiesIsOpen = value;
        this.OnPropertyChanged("GroupPropertiesIsOpen");
      }
    }

    public bool DeleteGroupIsOpen
    {
      get { return _deleteGroupIsOpen; }
      set
      {
        _deleteGroupIsOpen = value;
        this.OnPropertyChanged("DeleteGroupIsOpen");
      }
    }

    public bool ItemPropertiesIsOpen
    {
      get { return _itemPropertiesIsOpen; }
      set
      {
        _itemPropertiesIsOpen = value;
        this.OnPropertyChanged("ItemPropertiesIsOpen");
      }
    }

    /// <summary>
    /// Read the groups and their items from the files, and select the group of the given file, else the first
    /// </summary>
    void LoadGroups(string filename)
    {
      // Every group and item model is rebuilt, so models held from before the reload are detached
      // from ItemsGroups.
      var groups = new ObservableCollection<TimelineItemsGroupModel>();
      foreach (TimelineItemsGroupEntity entity in TimelineData.GetGroups())
      {
        var group = new TimelineItemsGroupModel(entity, _update);
        group.Items = TimelineData.GetItems(entity.Filename).Select(item => new TimelineItemModel(item)).ToList();
        groups.Add(group);
      }
      ItemsGroups = groups;
      // If no group has that filename, for example after its file was deleted, the first group is
      // selected; with no groups at all the selection becomes null.
      SelectedItemsGroup = groups.FirstOrDefault(group => group.Filename == filename) ?? groups.FirstOrDefault();
      RefreshItems();
    }

    /// <summary>
    /// Hand the timeline a new collection: it re-reads its items only when the collection is replaced
    /// </summary>
    void RefreshItems()
    {
      // Only groups with ShowItems contribute, in group order and then item order. For example, a
      // shown group with 2 items and a hidden group with 3 items give 2 entries. The entries are
      // the same TimelineItem instances the models wrap, not copies.
      Items = new ObservableCollection<TimelineItem>(ItemsGroups.Where(group => group.ShowItems).SelectMany(group => group.Items).Select(model => model.timelineItem));
    }

    void AddTimelineItemsGroup()
    {
      // The new model stays outside ItemsGroups until a save followed by a reload brings it in.
      TimelineItemsGroupModel = new TimelineItemsGroupModel(new TimelineItemsGroupEntity() { Title = string.Empty }, _update);
      GroupPropertiesIsOpen = true;
    }

    void EditTimelineItemsGroup()
    {
      if (SelectedItemsGroup == null)
      {
        return;
      }
      // Popup edits change the selected group directly; CancelTimelineItemsGroup undoes them by
      // reloading.
      TimelineItemsGroupModel = SelectedItemsGroup;
      GroupPropertiesIsOpen = true;
    }

    void SaveTimelineItemsGroup()
    {
      // SaveGroup takes the entity by ref, and the Filename it holds after the call selects the
      // group after the reload.
      TimelineItemsGroupEntity entity = TimelineItemsGroupModel.timelineItemsGroupEntity;
      string errorText;
      if (!TimelineData.SaveGroup(ref entity, out errorText))
      {
        MessageBox.Show(errorText, "Error");
      }
      // The popup closes and the groups reload whether or not the save succeeded.
      GroupPropertiesIsOpen = false;
      LoadGroups(entity.Filename);
    }

    void CancelTimelineItemsGroup()
    {
      GroupPropertiesIsOpen = false;
      // The reload discards unsaved popup edits; ?. passes null when nothing is selected, which
      // falls back to the first group.
      LoadGroups(SelectedItemsGroup?.Filename);
    }

    void DeleteTimelineItemsGroup()
    {
      // The confirmation opens only when a group is selected.
      DeleteGroupIsOpen = SelectedItemsGroup != null;
    }

    void ConfirmDeleteTimelineItemsGroup()
    {
      string errorText;
      // Relies on a selected group existing, which DeleteTimelineItemsGroup checks before opening
      // this confirmation.
      if (!TimelineData.DeleteGroup(SelectedItemsGroup.Filename, out errorText))
      {
        MessageBox.Show(errorText, "Error");
      }
      DeleteGroupIsOpen = false;
      // Passing null selects the first remaining group.
      LoadGroups(null);
    }

    void AddTimelineItem(TimelineItem timelineItem)
    {
      if (SelectedItemsGroup == null)
      {
        return;
      }
      // Wrapped but not yet part of any group; SaveTimelineItem adds it.
      TimelineItemModel = new TimelineItemModel(timelineItem);
      ItemPropertiesIsOpen = true;
    }

    void EditTimelineItem(TimelineItem timelineItem)
    {
      // First throws InvalidOperationException when no group holds the item; items shown on the
      // timeline come from these models, so they always match.
      TimelineItemModel = ItemsGroups.SelectMany(group => group.Items).First(model => model.timelineItem == timelineItem);
      ItemPropertiesIsOpen = true;
    }

    /// <summary>
    /// The group that holds the item in the popup; null for a new item
    /// </summary>
    TimelineItemsGroupModel GroupOfItem()
    {
      // Contains compares by reference here, so a newly created model belongs to no group and
      // yields null.
      return ItemsGroups.FirstOrDefault(group => group.Items.Contains(TimelineItemModel));
    }

    void SaveItemsOfGroup(TimelineItemsGroupModel group)
    {
      // Writes the group's full item list to its file, replacing what was stored before.
      TimelineData.SaveItems(group.Filename, group.Items.Select(model => model.timelineItem).ToList());
      ItemPropertiesIsOpen = false;
      // Rebuilds Items from the models in memory without rereading the files.
      RefreshItems();
    }

    void SaveTimelineItem()
    {
      TimelineItemsGroupModel group = GroupOfItem();
      if (group == null)
      {
        // A new item joins whichever group is selected at save time.
        group = SelectedItemsGroup;
        group.Items.Add(TimelineItemModel);
      }
      SaveItemsOfGroup(group);
    }

    void DeleteTimelineItem()
    {
      TimelineItemsGroupModel group = GroupOfItem();
      if (group == null)
      {
        // A new, never-saved item has nothing to remove, so only the popup closes.
        ItemPropertiesIsOpen = false;
        return;
      }
      group.Items.Remove(TimelineItemModel);
      SaveItemsOfGroup(group);
    }

    void CancelTimelineItem()
    {
      ItemPropertiesIsOpen = false;
      // Reloading discards edits made to an existing item model in the popup.
      LoadGroups(SelectedItemsGroup?.Filename);
    }
  }
}
