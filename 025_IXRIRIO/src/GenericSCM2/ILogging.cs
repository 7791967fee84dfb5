/*
 * Declares the callback that receives a log line with its source and a priority.
 */
namespace IXRIRIO.GenericSCM2
{
    public interface ILogging
    {
        void addLogLine(string a_strSource, string a_strLine, int a_nPrio);
    }
}
