using Ixneren.Wpf.Timelines.ViewModels;
using Xunit;

namespace Ixneren.Wpf.Timelines.Tests
{
  public class AboutViewModelTests
  {
    [Fact]
    public void AboutShowsTheDataThatTheBuildStamps()
    {
      var about = new AboutViewModel();

      Assert.Equal("Ixneren Timelines", about.ProductName);
      Assert.Equal("1.0.0.0", about.VersionInfo);
      Assert.Equal("Copyright © Ixneren 2026", about.Copyright);
      Assert.Equal("Ixneren", about.CompanyName);
    }
  }
}
