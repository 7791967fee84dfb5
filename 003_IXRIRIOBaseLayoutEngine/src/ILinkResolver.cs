/*
 * Contract for looking up a link variable's current value by name.
 */
using System;

namespace IXRIRIO.BaseLayoutEngine
  {
  public interface ILinkResolver
    {
    object getCurrentValueAsObject(string a_strVarName, object a_lastPropertyValue);

    event EventHandler applyDataEvent;
    }
  }
