/*
 * Code-behind for the main window, whose snapshot button saves the timeline control as a PNG image
 * named after the selected group.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixneren.Wpf.Timelines.ViewModels;
using Ixneren.Wpf.Timelines.DAL;

namespace Ixneren.Wpf.Timelines.Views  
{
  /// <summary>
  /// Interaction logic for MainView.xaml
  /// </summary>
  public partial class MainView  
  {
    public MainView()
    {
      InitializeComponent();
    }

    private void TakeSnapshot()
    {
      // Renders at 96 DPI, so the pixel size equals the control's device-independent size
      // truncated to whole pixels, with 25 pixels cut from the bottom.
      var b = new RenderTargetBitmap((int)Timeline1.ActualWidth, (int)Timeline1.ActualHeight - 25, 96, 96, PixelFormats.Default);
      b.Render(Timeline1);

      PngBitmapEncoder png = new PngBitmapEncoder();
      png.Frames.Add(BitmapFrame.Create(b));

      // Requires the DataContext to be a MainViewModel with a selected group; the relative name
      // puts the file in the current directory and overwrites any file with the same title.
      string filename = ((MainViewModel)this.DataContext).SelectedItemsGroup.Title + ".png";
      string message;
      try
      {
        FileStream stream = File.Open(filename, FileMode.Create);
        png.Save(stream);
        stream.Close();
        message = "Timeline is saved as image: " + Directory.GetCurrentDirectory() + "\\" + filename; 
      }
      catch (Exception ex)
      {
        message = "Can't save timeline as image. " + ex.Message;
      }

      MessageBox.Show(message);
    }

    private void ButtonSnapshot_Click(object sender, RoutedEventArgs e)
    {
      this.TakeSnapshot();
    }
 }  
}
