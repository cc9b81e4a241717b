/*
 * Keeps timeline groups as XML files under a Data folder relative to the current directory, one
 * file per group. Each file's root element "timeline" carries the group attributes, and its "item"
 * children carry title, date and description. GetGroups reads only the root attributes of every
 * matching file, while GetItems reads the items of one file. SaveGroup rebuilds a group's root
 * element. For an existing file it first reads the items with GetItems and then writes them back
 * with SaveItems, because the rebuilt document has no children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixneren.Wpf.Timelines.Entities;
using System.Xml;
using System.IO;
using Ixneren.Wpf.Timelines.CustomControls;

namespace Ixneren.Wpf.Timelines.DAL  
{
  public static class TimelineData
  {
    static string _programName = "Ixneren Timelines";
    /// <summary>
    /// Relative prefix for every load, save and delete, so paths resolve against the process's
    /// current directory.
    /// </summary>
    static string _filesFolder = @"Data\";

    /// <summary>
    /// Get list of timeline groups from files Data\*.xml
    /// </summary>        
    public static List<TimelineItemsGroupEntity> GetGroups()
    {
      List<TimelineItemsGroupEntity> groups = new List<TimelineItemsGroupEntity>();

      string[] files = Directory.GetFiles(Directory.GetCurrentDirectory(), _filesFolder + "*.xml");
      XmlDocument doc = new XmlDocument();
      // With no resolver, external resources such as DTDs that a file refers to are not fetched
      // while loading.
      doc.XmlResolver = null;
      string title = string.Empty;
      bool showitems = false;
      foreach (string file in files)
      {
        doc.Load(file);
        XmlElement root = doc.DocumentElement;
        if (root.HasAttribute("name"))
        {
          title = root.GetAttribute("name");
        }
        if (root.HasAttribute("showitems"))
        { 
          // Convert.ToBoolean accepts True or False in any letter case, which matches what
          // SaveGroup writes via bool.ToString, and throws FormatException on anything else.
          showitems = Convert.ToBoolean(root.GetAttribute("showitems"));
        }
        groups.Add(new TimelineItemsGroupEntity() { Filename = Path.GetFileName(file), Title = title, ShowItems = showitems });
      }
      return groups;
    }

    /// <summary>
    /// Save group into to file. If the file doesn't exist then will create a new unique one
    /// </summary>
    public static bool SaveGroup(ref TimelineItemsGroupEntity timelineItemsGroupEntity, out string errorText)
    {
      var _success = true;
      errorText = string.Empty;

      // An empty or null Filename marks a group that was never saved; it gets a new GUID file
      // name, which reaches the caller through the ref parameter.
      if (string.IsNullOrEmpty(timelineItemsGroupEntity.Filename))
      {
        string filename = Guid.NewGuid().ToString() + ".xml";
        XmlDocument doc = new XmlDocument();
        XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        XmlElement root = doc.CreateElement("timeline");
        root.SetAttribute("name", timelineItemsGroupEntity.Title);
        root.SetAttribute("showitems", timelineItemsGroupEntity.ShowItems.ToString());
        root.SetAttribute("program", _programName);
        root.SetAttribute("version", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
        // DocumentElement is still null here, so the declaration is appended, and the root added
        // next lands after it.
        doc.InsertBefore(xmldecl, doc.DocumentElement);
        doc.AppendChild(root);
        try
        {
          doc.Save(_filesFolder + filename);
        }
        catch
        {
          _success = false;
          errorText = @"Can't save file " + _filesFolder + filename;
        }

        timelineItemsGroupEntity.Filename = filename;
      }
      
      else
      {
        XmlDocument doc = new XmlDocument();
        XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
        XmlElement root = doc.CreateElement("timeline");
        root.SetAttribute("name", timelineItemsGroupEntity.Title);
        root.SetAttribute("showitems", timelineItemsGroupEntity.ShowItems.ToString());
        root.SetAttribute("program", _programName);
        root.SetAttribute("version", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
        doc.InsertBefore(xmldecl, doc.DocumentElement);
        doc.AppendChild(root);

        // Items must be read before the save below overwrites the file with an item-less root;
        // this read is outside the try, so a missing or malformed file throws to the caller
        // instead of setting errorText.
        List<TimelineItem> items = GetItems(timelineItemsGroupEntity.Filename);

        try
        {
          doc.Save(_filesFolder + timelineItemsGroupEntity.Filename);
          SaveItems(timelineItemsGroupEntity.Filename, items);
        }
        catch
        {
          _success = false;
          errorText = @"Can't save file " + _filesFolder + timelineItemsGroupEntity.Filename;
        }
      }      

      return _success;
    }

    /// <summary>
    /// Save timeline items into file
    /// </summary>
    public static bool SaveItems(string filename, List<TimelineItem> TimelineItems)
    {
      bool _success = true;
      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Load(_filesFolder + filename);
      XmlNode docElement = doc.DocumentElement;
      // Every existing item element is removed, so the file ends up holding exactly the given
      // list, in list order.
      XmlNodeList itemNodes = doc.SelectNodes(@"/timeline/item");

      foreach (XmlNode node in itemNodes)
      {
        docElement.RemoveChild(node);
      }

      XmlElement item;
      XmlElement title;
      XmlElement date;
      XmlElement description;

      foreach (TimelineItem timelineItem in TimelineItems)
      {
        item = doc.CreateElement("item");

        title = doc.CreateElement("title");
        title.InnerText = timelineItem.Title;
        item.AppendChild(title);

        date = doc.CreateElement("date");
        // Stored as a four-digit year, month and day joined by hyphens; GetItems parses it back
        // with DateTime.Parse, so any time of day is lost.
        date.InnerText = timelineItem.Date.ToString("yyyy-MM-dd");
        item.AppendChild(date);

        description = doc.CreateElement("description");
        description.InnerText = timelineItem.Description;
        item.AppendChild(description);

        docElement.AppendChild(item);
      }

      try
      {
        doc.Save(_filesFolder + filename);
      }
      catch
      {
        _success = false;
      }

      return _success;
    }

    /// <summary>
    /// Get list of timline items from file
    /// </summary>
    public static List<TimelineItem> GetItems(string filename)
    {
      List<TimelineItem> TimelineItems = new List<TimelineItem>();

      XmlDocument doc = new XmlDocument();
      doc.XmlResolver = null;
      doc.Load(_filesFolder + filename);
      XmlNodeList itemNodes = doc.SelectNodes(@"/timeline/item");

      // ItemId is not stored in the file: items are numbered from 1 in document order on each
      // read, so ids shift when earlier items are removed.
      int itemId = 0;
      TimelineItem timelineItem;

      foreach (XmlNode node in itemNodes)
      {
        itemId++;
        // Each item needs title, date and description children; a missing one makes the indexer
        // return null and the InnerText access throw.
        timelineItem = new TimelineItem() 
        { 
          ItemId = itemId, 
          Title = node["title"].InnerText, 
          Date = DateTime.Parse(node["date"].InnerText), 
          Description = node["description"].InnerText
        };
        TimelineItems.Add(timelineItem);
      }
      return TimelineItems;
    }

    /// <summary>
    /// Delete xml file
    /// </summary>
    public static bool DeleteGroup(string filename, out string errorText)
    {
      errorText = string.Empty;

      try
      {
        // File.Delete does not throw when the file is absent, so deleting an unknown name still
        // returns true.
        File.Delete(_filesFolder + filename);
      }
      catch
      {
        errorText = @"Can't delete file " + _filesFolder + filename;
        return false;
      }

      return true;
    }

  }
}
