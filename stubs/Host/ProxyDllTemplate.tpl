// Stands in for the host runtime's proxy template: the real proxy runs the subassembly's XAML in the
// host; this one only tells which call reached it, with the names filled in.
namespace Autodesk.SubassemblyComposer.CivilRuntime
{
  public class %SubassemblyClassName_Proxy%
  {
    private static void Report(string methodName)
    {
      System.Console.WriteLine(methodName + " %SubassemblyClassName_Proxy% %XamlFileName_Proxy%.xaml %Version_Proxy%");
    }
    public void Draw()
    {
      Report("Draw");
    }
    public void GetLogicalNames()
    {
      Report("GetLogicalNames");
    }
    public void GetInputParameters()
    {
      Report("GetInputParameters");
    }
    public void GetOutputParameters()
    {
      Report("GetOutputParameters");
    }
  }
}
