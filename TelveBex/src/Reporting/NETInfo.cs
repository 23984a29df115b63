/*
 * Identifies the running .NET runtime by exact match of System.Environment.Version against a fixed
 * table of build strings. CheckNETVersion accepts the listed 1.1 builds and 2.0.50727.42, and
 * rejects the 1.0 builds and any string not listed. Version maps the same table to a display name
 * and also stores it in sVersion. The two switches list the same builds and must be edited
 * together.
 */
using System;
using System.Windows.Forms;

namespace TelveBex.Reporting
{
    public class NETInfo
    {
        /// <summary>
        /// Holds the last result of Version(); stays empty until that method is called.
        /// </summary>
        public string sVersion = "";

        public NETInfo()
        {
        }

        public bool CheckNETVersion()
        {
            bool bRet = false;

            // Exact string match: any build not listed below, including other 2.0 builds or later
            // runtimes, returns false.
            switch (System.Environment.Version.ToString())
            {
                case "1.0.3705.000":
                    bRet = false; break;
                case "1.0.3705.209":
                    bRet = false; break;
                case "1.0.3705.288":
                    bRet = false; break;
                case "1.0.3705.6018":
                    bRet = false; break;
                case "1.1.4322.573":
                    bRet = true; break;
                case "1.1.4322.2032":
                    bRet = true; break;
                case "1.1.4322.2000":
                    bRet = true; break;
                case "1.1.4322.2300":
                    bRet = true; break;
                case "2.0.50727.42":
                    bRet = true; break;
                default:
                    bRet = false; break;
            }

            return bRet;
        }

        public string Version()
        {
            // For example "1.1.4322.2032" gives ".NET 1.1 SP1", the same label as the two other
            // listed 1.1 builds after 573.
            switch (System.Environment.Version.ToString())
            {
                case "1.0.3705.000":
                    sVersion = ".NET 1.0"; break;
                case "1.0.3705.209":
                    sVersion = ".NET 1.0 SP1"; break;
                case "1.0.3705.288":
                    sVersion = ".NET 1.0 SP2"; break;
                case "1.0.3705.6018":
                    sVersion = ".NET 1.0 SP3"; break;
                case "1.1.4322.573":
                    sVersion = ".NET 1.1"; break;
                case "1.1.4322.2032":
                    sVersion = ".NET 1.1 SP1"; break;
                case "1.1.4322.2000":
                    sVersion = ".NET 1.1 SP1"; break;
                case "1.1.4322.2300":
                    sVersion = ".NET 1.1 SP1"; break;
                case "2.0.50727.42":
                    sVersion = ".NET 2.0"; break;
                default:
                    // Unlisted builds keep the raw version string, e.g. "UNKNOWN 4.0.30319.42000".
                    sVersion = "UNKNOWN " + System.Environment.Version.ToString();
                    break;
            }


            return sVersion;
        }
    }
}
