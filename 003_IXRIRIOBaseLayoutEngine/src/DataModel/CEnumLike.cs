using System;
using System.Reflection;

namespace IXRIRIO.BaseLayoutEngine.DataModel
{
    /// <summary>
    /// Base of the enum-like classes (entry types, property types): an instance's name is the
    /// name of the public static field that holds it, in its own class or a base class.
    /// </summary>
    public abstract class CEnumLike
    {
        private string m_strName;

        public string name
        {
            get
            {
                if (m_strName == null)
                {
                    for (Type t = GetType(); t != null && m_strName == null; t = t.BaseType)
                    {
                        foreach (FieldInfo fieldInfo in t.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly))
                        {
                            if (fieldInfo.GetValue(null) == this)
                            {
                                m_strName = fieldInfo.Name;
                                break;
                            }
                        }
                    }
                }
                return m_strName;
            }
        }

        public override string ToString()
        {
            return name;
        }
    }
}
