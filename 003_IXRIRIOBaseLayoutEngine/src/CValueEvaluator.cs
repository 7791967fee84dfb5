/*
 * Evaluates an expression term: updateResult gathers every variable the term names, including
 * those inside function parameters, looks up each one once through the link resolver, then
 * evaluates the term against that table and stores the result in currentValue.
 */
using System;
using System.Collections;
using System.Linq; 

using IXRIRIO.Evaluator;

namespace IXRIRIO.BaseLayoutEngine
  {
  public class CValueEvaluator
    {
    private string m_strTerm;
    private ILinkResolver m_linkResolver;
    private object m_lastPropertyValue;
    private object m_currentValue;

    public object currentValue 
      {
      get
        {
        return m_currentValue;
        }
      private set
        {
        m_currentValue = value;
        }
      }

    /// <summary>
    /// Map from name to value, rebuilt on every updateResult call and handed to
    /// CEvaluator.evaluateTerm.
    /// </summary>
    private Hashtable m_variables = new Hashtable();

    public CValueEvaluator(string a_strTerm, ILinkResolver a_linkResolver, object a_lastPropertyValue)
      {
      m_linkResolver = a_linkResolver;
      m_strTerm = a_strTerm;
      m_lastPropertyValue = a_lastPropertyValue;
      }

    public void updateResult()
      {
      // Cleared first so that values from an earlier call are fetched again.
      m_variables.Clear();
      updateVariables(m_strTerm);

      CVariant result = CEvaluator.evaluateTerm(m_strTerm, m_variables);
      currentValue = result.oValue;
      }

    private void updateVariables(string a_strTerm)
      {
      CExecutionQueue parsedTerm = CEvaluator.parseTerm(a_strTerm);

      foreach (var item in parsedTerm)
        {
        // add variables
        if (item.itemType == TItemType.variable)
          {
          var strVarName = item.itemString;

          // A name repeated in the term is fetched only once; Hashtable.Add would throw on a
          // duplicate key.
          if (m_variables.Contains(strVarName))
            {
            continue;
            }

          addVariable(strVarName);
          }

        // parse function variables
        if (item.itemType == TItemType.function)
          {
          foreach (string funcParam in item.itemParams)
            {
            // Each function parameter is parsed as a term of its own, recursively.
            updateVariables(funcParam);
            }
          }
        }
      }

    private void addVariable(string a_strVarName)
      {
      m_variables.Add(a_strVarName, m_linkResolver.getCurrentValueAsObject(a_strVarName, m_lastPropertyValue));
      }
    }
  }
