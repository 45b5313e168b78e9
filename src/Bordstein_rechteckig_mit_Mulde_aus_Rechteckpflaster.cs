/*
 * Keeps a generated proxy assembly next to the executing assembly. If the proxy is missing, or
 * older than a template stored beside the host executable, it rebuilds the proxy from that
 * template. It then loads the proxy and caches four method handles and one proxy instance in
 * static fields. The public instance methods forward through reflection to that single shared
 * instance, so all wrapper objects share one proxy state. If compiling or loading fails, the
 * static constructor throws, and later use of the type fails too.
 */
namespace Subassembly
{
  internal class Bordstein_rechteckig_mit_Mulde_aus_Rechteckpflaster
  {
    private static object _subassemblyProxy;
    private static System.Reflection.MethodInfo _DrawMethod;
    private static System.Reflection.MethodInfo _GetLogicalNamesMethod;
    private static System.Reflection.MethodInfo _GetInputParametersMethod;
    private static System.Reflection.MethodInfo _GetOutputParametersMethod;
    static Bordstein_rechteckig_mit_Mulde_aus_Rechteckpflaster()
    {
      _subassemblyProxy = null;
      _DrawMethod = null;
      _GetLogicalNamesMethod = null;
      _GetInputParametersMethod = null;
      _GetOutputParametersMethod = null;
      string currentFilePath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
      string proxyFile = System.IO.Path.Combine(currentFilePath, "5364f1d6b3804a13884ac4c9b73574bc_Proxy.dll");
      string runtimeDllPath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
      string proxySourceFile = System.IO.Path.Combine(runtimeDllPath, "ProxyDllTemplate.tpl");
      // If the DLL exists but the template does not, the existing DLL is kept unchanged.
      bool bCompile = false;
      if (!System.IO.File.Exists(proxyFile))
      {
        bCompile = true;
      }
      else
      {
        if (System.IO.File.Exists(proxySourceFile))
        {
          System.DateTime proxyFileLastWriteTime = System.IO.File.GetLastWriteTime(proxyFile);
          System.DateTime proxySourceFileLastWriteTime = System.IO.File.GetLastWriteTime(proxySourceFile);
          // Only a strictly older DLL is rebuilt; equal timestamps keep the current file.
          if (proxyFileLastWriteTime < proxySourceFileLastWriteTime)
            bCompile = true;
        }
      }

      if (bCompile)
      {
        // When both the DLL and the template are missing, ReadAllText throws here and type
        // initialization fails.
        string proxyTemplateContent = System.IO.File.ReadAllText(proxySourceFile);
        // Plain string replacement swaps every occurrence of each placeholder, filling in the
        // class name, file name and version the proxy source expects.
        string newContent = proxyTemplateContent.Replace("%SubassemblyClassName_Proxy%", "Bordstein_rechteckig_mit_Mulde_aus_Rechteckpflaster");
        newContent = newContent.Replace("%XamlFileName_Proxy%", "5364f1d6b3804a13884ac4c9b73574bc");
        newContent = newContent.Replace("%Version_Proxy%", "10.5.604.0");
        {
          string[] sReferenceAssembies = new string[ 3 ]{ "System.Windows.Forms.dll", "Microsoft.CSharp.dll", "System.dll" };
          // Deleting the stale DLL first leaves the output path free for the compiler to write.
          if (System.IO.File.Exists(proxyFile))
            System.IO.File.Delete(proxyFile);
          CompileCodes(newContent, sReferenceAssembies, proxyFile);
        }
      }
      InitializeMethods(proxyFile);
    }

    private static void InitializeMethods(string dllFile)
    {
      try
      {
        System.Reflection.Assembly proxyDLL = System.Reflection.Assembly.LoadFrom(dllFile);
        // With throwOnError set, a missing type throws, and the catch below wraps that as a load
        // failure naming the DLL path.
        System.Type proxy = proxyDLL.GetType("Autodesk.SubassemblyComposer.CivilRuntime.Bordstein_rechteckig_mit_Mulde_aus_Rechteckpflaster", /*throwOnError*/true);
        _DrawMethod = proxy.GetMethod("Draw");
        _GetLogicalNamesMethod = proxy.GetMethod("GetLogicalNames");
        _GetInputParametersMethod = proxy.GetMethod("GetInputParameters");
        _GetOutputParametersMethod = proxy.GetMethod("GetOutputParameters");
        // Needs a public parameterless constructor on the proxy type; this one instance serves
        // every forwarded call.
        _subassemblyProxy = System.Activator.CreateInstance(proxy);
      }
      catch (System.Exception e)
      {
        throw new System.ApplicationException("Failed to load the proxy library " + dllFile + "!", e);
      }
    }

    private static void CompileCodes(string sourceCodes, string[] assembliesReferenced, string outputDLLPath)
    {
      // The third argument turns on debug information for the compiled DLL.
      System.CodeDom.Compiler.CompilerParameters compilerParameters = new System.CodeDom.Compiler.CompilerParameters(assembliesReferenced, outputDLLPath, true);
      compilerParameters.GenerateExecutable = false;
      using (Microsoft.CSharp.CSharpCodeProvider provider = new Microsoft.CSharp.CSharpCodeProvider())
      {
        System.CodeDom.Compiler.CompilerResults cr = provider.CompileAssemblyFromSource(compilerParameters, sourceCodes);
        if (cr.Errors.HasErrors)
        {
          string errors = "";
          // Each compiler error is appended on its own line, so the exception message lists all of
          // them.
          foreach (System.CodeDom.Compiler.CompilerError error in cr.Errors)
            errors += System.Environment.NewLine + error.ToString();
          throw new System.ApplicationException("Failed to compile assembly from source!" + errors);
        }
      }
    }
    public void Draw()
    {
      // Called with no arguments, and any return value is discarded.
      _DrawMethod.Invoke(_subassemblyProxy, null);
    }
    public void GetLogicalNames()
    {
      _GetLogicalNamesMethod.Invoke(_subassemblyProxy, null);
    }
    public void GetOutputParameters()
    {
      _GetOutputParametersMethod.Invoke(_subassemblyProxy, null);
    }
    public void GetInputParameters()
    {
      _GetInputParametersMethod.Invoke(_subassemblyProxy, null);
    }
  }
}
