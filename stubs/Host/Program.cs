// Stands in for the road-design CAD host: loads the subassembly library named on the command line,
// creates its class by reflection and calls its four methods, as the host does.
namespace Host
{
  public static class Program
  {
    public static void Main(string[] args)
    {
      System.Reflection.Assembly subassemblyAssembly = System.Reflection.Assembly.LoadFrom(args[0]);
      System.Type subassemblyType = subassemblyAssembly.GetType("Subassembly.Bordstein_rechteckig_mit_Mulde_aus_Rechteckpflaster", true);
      object subassembly = System.Activator.CreateInstance(subassemblyType);
      foreach (string methodName in new string[] { "GetLogicalNames", "GetInputParameters", "GetOutputParameters", "Draw" })
        subassemblyType.GetMethod(methodName).Invoke(subassembly, null);
    }
  }
}
