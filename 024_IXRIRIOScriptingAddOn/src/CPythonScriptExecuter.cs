/*
 * Runs a Python script file through an IronPython engine, with the application remote control
 * exposed as the global tv4 and the database as db. Each call makes a new engine and scope, so no
 * variables carry over between runs. Compile and runtime errors are shown in a dialog instead of
 * being thrown.
 */
using System;

using IronPython;
using IronPython.Hosting;
using Microsoft.Scripting.Hosting;

using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using IXRIRIO.CommonWPFControls;

namespace IXRIRIO.ScriptingAddOn
{
  class CPythonScriptExecuter
  {
    public static void doWork(IBaseDatabase a_db, IApplicationRemoteControl a_applicationRemoteControl, string a_strFilename)
    {
      try
      {
        ScriptEngine engine = Python.CreateEngine();
        ScriptScope scope = engine.CreateScope();
        scope.SetVariable("tv4", a_applicationRemoteControl);
        scope.SetVariable("db", a_db);

        ScriptSource source = engine.CreateScriptSourceFromFile(a_strFilename);
        CompiledCode compiled = source.Compile();
        compiled.Execute(scope);
      }
      catch (Exception e)
      {
        CHandledExceptionDlg.show(e);
      }
    }
  }
}
