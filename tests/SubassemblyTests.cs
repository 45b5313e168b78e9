/*
 * These tests copy the stub host with the proxy template into one fresh temporary folder and the
 * subassembly library into another. Each test runs the host under mono against the library, then
 * checks the exit code, the combined output and the proxy library's file. Because the folders are
 * instance fields, every test starts from fresh copies.
 */
namespace Subassembly.Tests
{
  public class SubassemblyTests
  {
    /// <summary>
    /// The leading space separates this text from the method name in each expected output line.
    /// </summary>
    private const string FilledIn = " Bordstein_rechteckig_mit_Mulde_aus_Rechteckpflaster 5364f1d6b3804a13884ac4c9b73574bc.xaml 10.5.604.0";
    private readonly string _hostFolder = CopyToNewFolder("Host.exe", "ProxyDllTemplate.tpl");
    private readonly string _subassemblyFolder = CopyToNewFolder("Subassembly.dll");

    private string ProxyFile
    {
      get { return System.IO.Path.Combine(_subassemblyFolder, "5364f1d6b3804a13884ac4c9b73574bc_Proxy.dll"); }
    }

    private string TemplateFile
    {
      get { return System.IO.Path.Combine(_hostFolder, "ProxyDllTemplate.tpl"); }
    }

    private static string CopyToNewFolder(params string[] fileNames)
    {
      string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
      System.IO.Directory.CreateDirectory(folder);
      foreach (string fileName in fileNames)
        System.IO.File.Copy(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, fileName), System.IO.Path.Combine(folder, fileName));
      return folder;
    }

    private int RunHost(out string output)
    {
      // Both paths are quoted so temporary paths with spaces stay single arguments; the library
      // path becomes the host's first argument.
      System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("mono", "\"" + System.IO.Path.Combine(_hostFolder, "Host.exe") + "\" \"" + System.IO.Path.Combine(_subassemblyFolder, "Subassembly.dll") + "\"");
      startInfo.UseShellExecute = false;
      startInfo.RedirectStandardOutput = true;
      startInfo.RedirectStandardError = true;
      using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo))
      {
        // Standard error is drained asynchronously while standard output is read, so neither pipe
        // can fill and stall the child; error text is appended after the output.
        System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
        output = process.StandardOutput.ReadToEnd() + error.Result;
        process.WaitForExit();
        return process.ExitCode;
      }
    }

    [Xunit.Fact]
    public void PlacingTheSubassemblyForwardsTheFourCallsToANewProxyLibrary()
    {
      string output;
      Xunit.Assert.Equal(0, RunHost(out output));
      Xunit.Assert.Equal("GetLogicalNames" + FilledIn + "\nGetInputParameters" + FilledIn + "\nGetOutputParameters" + FilledIn + "\nDraw" + FilledIn + "\n", output);
      Xunit.Assert.True(System.IO.File.Exists(ProxyFile));
      // The proxy must be written beside the subassembly library, not beside the host.
      Xunit.Assert.False(System.IO.File.Exists(System.IO.Path.Combine(_hostFolder, "5364f1d6b3804a13884ac4c9b73574bc_Proxy.dll")));
    }

    [Xunit.Fact]
    public void TheLibraryIsRebuiltOnlyWhenTheTemplateIsNewer()
    {
      string output;
      Xunit.Assert.Equal(0, RunHost(out output));
      System.DateTime built = System.IO.File.GetLastWriteTimeUtc(ProxyFile);
      // A template exactly as old as the proxy does not count as newer, so the next run must leave
      // the proxy's timestamp unchanged.
      System.IO.File.SetLastWriteTimeUtc(TemplateFile, built);
      Xunit.Assert.Equal(0, RunHost(out output));
      Xunit.Assert.Equal(built, System.IO.File.GetLastWriteTimeUtc(ProxyFile));
      System.IO.File.SetLastWriteTimeUtc(TemplateFile, built.AddMinutes(1));
      Xunit.Assert.Equal(0, RunHost(out output));
      Xunit.Assert.NotEqual(built, System.IO.File.GetLastWriteTimeUtc(ProxyFile));
      // Once a proxy exists, the host still succeeds without any template.
      System.IO.File.Delete(TemplateFile);
      Xunit.Assert.Equal(0, RunHost(out output));
      Xunit.Assert.Contains("Draw" + FilledIn, output);
    }

    [Xunit.Fact]
    public void ErrorPathsFailTheHostAndLeaveNoLibrary()
    {
      string output;
      // With neither template nor proxy, the failure surfaces as a TypeInitializationException.
      System.IO.File.Delete(TemplateFile);
      Xunit.Assert.NotEqual(0, RunHost(out output));
      Xunit.Assert.Contains("TypeInitializationException", output);
      // Source that does not compile must fail the host and leave no proxy behind.
      System.IO.File.WriteAllText(TemplateFile, "not C#");
      Xunit.Assert.NotEqual(0, RunHost(out output));
      Xunit.Assert.Matches(@"Failed to compile assembly from source!\s.*error CS", output);
      Xunit.Assert.False(System.IO.File.Exists(ProxyFile));
    }
  }
}
