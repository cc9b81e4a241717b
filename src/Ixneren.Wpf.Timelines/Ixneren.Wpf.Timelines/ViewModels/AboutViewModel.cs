/*
 * Supplies the About window's text from the executing assembly's metadata attributes, and returns
 * a fixed address for Link.
 */
using System;
using System.Reflection;

namespace Ixneren.Wpf.Timelines.ViewModels  
{
  public class AboutViewModel : ViewModelBase
  {
    public AboutViewModel()
    {
    }

    public string ProductName
    {
      get
      {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
        // A missing or empty title attribute falls back to the assembly's file name without
        // extension, taken from its CodeBase location.
        if (attributes.Length > 0)
        {
          AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
          if (titleAttribute.Title != "") { return titleAttribute.Title; }
        }
        return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
      }
    }

    public string VersionInfo
    {
      get
      {
          // Reads the assembly name's version, not a file or informational version attribute.
          return Assembly.GetExecutingAssembly().GetName().Version.ToString();
      }
    }

    public string Copyright
    {
      get
      {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
        if (attributes.Length == 0) { return ""; }
        return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
      }
    }

    public string CompanyName
    {
      get
      {
        object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
        if (attributes.Length == 0) { return ""; }
        return ((AssemblyCompanyAttribute)attributes[0]).Company;
      }
    }

    public string Link
    {
      get
      {
        return "http://www.timelines-vendor.example/";
      }
    }
  }
}
