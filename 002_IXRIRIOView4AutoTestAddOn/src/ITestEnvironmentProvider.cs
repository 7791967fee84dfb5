/*
 * Gives tests access to the application remote control and the database; the _PLUS variant adds
 * the failedObjects list and a settable TestResultOnSuccess string.
 */
using IXRIRIO.CoreObjects;
using IXRIRIO.TV4Interfaces;
using System.Collections.Generic;

namespace IXRIRIO.View4.AutoTestAddOn
{
  interface ITestEnvironmentProvider
  {
    #region Properties
    IApplicationRemoteControl appRemoteControl { get; }
    IBaseDatabase database { get; }
    #endregion
  }

  interface ITestEnvironmentProvider_PLUS
    : ITestEnvironmentProvider
  {
    #region Properties
    List<CFailedObject> failedObjects { get; }
    string TestResultOnSuccess { get; set; }
    #endregion
  }
}
