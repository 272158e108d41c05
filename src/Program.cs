/*
 * Runs a single query taken from an INI file in the temp folder against a CLWSLibrary instance and
 * writes the answer back into the same file. Main reads LookupType and LookupKey from the
 * LS_ADClassListShim section. It picks a branch by an exact, case-sensitive match on LookupType
 * and writes each result under a section named after the LookupKey value itself. Class lookups
 * first use the Ex call, which yields names with ids, and fall back to a name-only call when that
 * yields nothing or throws. Any other exception ends the query and is recorded as an Error key in
 * the LookupKey section before Main returns.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using ADClassListShim.Sample;
using System.Diagnostics;

namespace ADClassListShim
{
    /// <summary>
    /// Holds only the two Win32 INI imports and Main, with no fields, so every run depends on
    /// nothing but what the INI file holds.
    /// </summary>
    static class Program
    {

        /// <summary>
        /// Reads one value from an INI section into the buffer through the ANSI entry point. When
        /// the key or the file is missing, the empty default is copied instead, which is why Main's
        /// Length checks treat an absent key as no query.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", EntryPoint = "GetPrivateProfileStringA",
    CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        static extern int GetPrivateProfileString(
               string lpApplicationName,
               string lpKeyName,
               string lpDefault,
               System.Text.StringBuilder lpReturnedString,
               int nSize,
               string lpFileName);


        /// <summary>
        /// Writes one key under a section. The third parameter is the value stored, despite its
        /// name. Every result and every error that Main records goes through this call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("KERNEL32.DLL", EntryPoint = "WritePrivateProfileStringA",
       CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        static extern int WritePrivateProfileString(
                string lpApplicationName,
                string lpKeyName,
                string lpDefault,
                string lpFileName);


        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // One library instance serves whichever single lookup runs. It is created before the
            // try below, so a failure in its construction ends the program without writing an
            // Error key.
            CLWSLibrary myLib = new CLWSLibrary();

            // GetTempPath returns a path ending in a separator, so plain concatenation yields the
            // full file path. The caller must put its request in the file at this same location.
            string iniFile = System.IO.Path.GetTempPath() + @"ADClassListShim.ini";
            // Capacity 255 matches the nSize passed to the reads below, so a longer value comes
            // back cut short to fit with its terminating null.
            StringBuilder lookupType = new StringBuilder(255);
            StringBuilder lookupKey = new StringBuilder(255);
            // Set by the first chain when the Ex call for a Classes lookup produced nothing. It is
            // read only by the three Classes branches of the second chain.
            bool useFallback = false;

            GetPrivateProfileString("LS_ADClassListShim", "LookupType", "", lookupType, 255, iniFile);
            GetPrivateProfileString("LS_ADClassListShim", "LookupKey", "", lookupKey, 255, iniFile);

            try
            {
                // Both values must be non-empty; otherwise nothing is queried and nothing is
                // written, not even an Error key.
                if (lookupType.Length > 0 && lookupKey.Length > 0)
                {
                    // Equals here is ordinal and case-sensitive, so a LookupType of
                    // classesbyloginname matches no branch and the run writes nothing.
                    if (lookupType.ToString().Equals("ClassesByLoginName"))
                    {
                        // Counts the classes written and supplies the N in Class_N and Class_N_Id,
                        // so after a full loop it equals the number of classes returned.
                        int iindex = 0;
                        try
                        {
                            // The returned collection is copied into an ArrayList, and the foreach
                            // casts each element to ClassInfo. An element of another type
                            // therefore throws into the catch just below, as a failed call does.
                            ArrayList resultList = new ArrayList(myLib.GetClassListsByLoginNameEx(lookupKey.ToString()));

                            foreach (ClassInfo ergebnis in resultList)
                            {
                                // The name key uses the current index and the id key increments
                                // it. One class yields a pair such as Class_0 and Class_0_Id, and
                                // the next class starts at Class_1.
                                string key = string.Format("Class_{0}", iindex);
                                WritePrivateProfileString(lookupKey.ToString(), key, ergebnis.classname.ToString(), iniFile);

                                key = string.Format("Class_{0}_Id", iindex++);
                                WritePrivateProfileString(lookupKey.ToString(), key, ergebnis.classid.ToString(), iniFile);

                                // Name and id are joined with no separator only in the trace
                                // output; the INI keeps them under separate keys.
                                Trace.WriteLine(ergebnis.classname.ToString() + ergebnis.classid.ToString());

                               
                            }
                            
                        }
                        catch(Exception) {
                            // A throw partway through the loop also resets the count. The fallback
                            // then runs even though some Class_N and Class_N_Id keys were already
                            // written, and its own Class_N writes start again at Class_0.
                            iindex = 0;
                        }

                        // An empty result from the Ex call and a failure of the Ex call both leave
                        // iindex at 0, so either case sets useFallback and the name-only call below
                        // is used as a fallback.
                        if (iindex == 0)
                        {
                            useFallback = true;
                        }
                       

                    }

                    else if (lookupType.ToString().Equals("ClassesByMachineName"))
                    {
                         int iindex = 0;
                        try
                        {
                            // Same pattern as the login-name branch, keyed by machine name, with
                            // the pairs written under that machine name's section.
                            ArrayList resultList = new ArrayList(myLib.GetClassListsByMachineNameEx(lookupKey.ToString()));

                            foreach (ClassInfo ergebnis in resultList)
                            {
                                string key = string.Format("Class_{0}", iindex);
                                WritePrivateProfileString(lookupKey.ToString(), key, ergebnis.classname.ToString(), iniFile);

                                key = string.Format("Class_{0}_Id", iindex++);
                                WritePrivateProfileString(lookupKey.ToString(), key, ergebnis.classid.ToString(), iniFile);

                                Trace.WriteLine(ergebnis.classname.ToString() + ergebnis.classid.ToString());
                                
                            }
                        }
                        catch (Exception)
                        {
                            iindex = 0;
                        }

                        if (iindex == 0)
                        {
                            useFallback = true;
                        }

                    }

                    else if (lookupType.ToString().Equals("ClassesByADName"))
                    {
                         int iindex = 0;
                        try
                        {
                            // Same pattern again, keyed by AD name.
                            ArrayList resultList = new ArrayList(myLib.GetClassListsByADNameEx(lookupKey.ToString()));

                            foreach (ClassInfo ergebnis in resultList)
                            {
                                string key = string.Format("Class_{0}", iindex);
                                WritePrivateProfileString(lookupKey.ToString(), key, ergebnis.classname.ToString(), iniFile);

                                key = string.Format("Class_{0}_Id", iindex++);
                                WritePrivateProfileString(lookupKey.ToString(), key, ergebnis.classid.ToString(), iniFile);

                                Trace.WriteLine(ergebnis.classname.ToString() + ergebnis.classid.ToString());
                                
                            }
                        }
                        catch (Exception)
                        {
                            iindex = 0;
                        }

                        if (iindex == 0)
                        {
                            useFallback = true;
                        }

                    }

                // This second chain is still inside the non-empty check above, so it runs only
                // when both LookupType and LookupKey were read. For the three Classes lookups it
                // writes only the Class_N keys, without Class_N_Id, and only when useFallback
                // shows the Ex call produced nothing.
                if (lookupType.ToString().Equals("ClassesByLoginName"))
                {
                    // Reached only after the Ex call above produced nothing. The name-only call
                    // returns plain strings, so only Class_N keys are written here.
                    if (useFallback)
                    {
                        // Unlike the Ex call, this call has no local catch, so a failure here goes
                        // to the outer catch and is recorded as Error.
                        ArrayList resultList = new ArrayList(myLib.GetClassListsByLoginName(lookupKey.ToString()));

                        int iindex = 0;
                        // Indexes restart at 0, so these names replace, by position, any Class_N
                        // values a partial Ex run left behind.
                        foreach (String ergebnis in resultList)
                        {
                            string key = string.Format("Class_{0}", iindex++);
                            WritePrivateProfileString(lookupKey.ToString(), key, ergebnis, iniFile);

                            Trace.WriteLine(ergebnis);
                        }
                    }
                }

                else if (lookupType.ToString().Equals("ClassesByMachineName"))
                {
                    if (useFallback)
                    {
                        // Machine-name fallback, with the same positional overwrite of Class_N as
                        // the login-name fallback.
                        ArrayList resultList = new ArrayList(myLib.GetClassListsByMachineName(lookupKey.ToString()));

                        int iindex = 0;
                        foreach (String ergebnis in resultList)
                        {
                            string key = string.Format("Class_{0}", iindex++);
                            WritePrivateProfileString(lookupKey.ToString(), key, ergebnis, iniFile);

                            Trace.WriteLine(ergebnis);
                        }
                    }

                }
                else if (lookupType.ToString().Equals("ClassesByADName"))
                {
                    if (useFallback)
                    {
                        // AD-name fallback, following the same rules.
                        ArrayList resultList = new ArrayList(myLib.GetClassListsByADName(lookupKey.ToString()));

                        int iindex = 0;
                        foreach (String ergebnis in resultList)
                        {
                            string key = string.Format("Class_{0}", iindex++);
                            WritePrivateProfileString(lookupKey.ToString(), key, ergebnis, iniFile);

                            Trace.WriteLine(ergebnis);
                        }
                    }

                }
                else if (lookupType.ToString().Equals("StudentLoginNamesForClassId"))
                {
                    // The student-list lookups write Student_N keys starting at 0. They have no
                    // fallback and no local catch, so any failure is reported only through the
                    // outer catch.
                    ArrayList resultList = new ArrayList(myLib.GetStudentLoginNamesForClassId(lookupKey.ToString()));

                    int iindex = 0;
                    foreach (String ergebnis in resultList)
                    {
                        // Post-increment makes the first name Student_0. A result of three names
                        // leaves Student_0, Student_1 and Student_2.
                        string key = string.Format("Student_{0}", iindex++);
                        WritePrivateProfileString(lookupKey.ToString(), key, ergebnis, iniFile);

                        // Trace.Write adds no line break, so consecutive names run together in the
                        // trace output.
                        Trace.Write(ergebnis);
                    }


                }
                else if (lookupType.ToString().Equals("StudentMachineNamesForClassId"))
                {
                    ArrayList resultList = new ArrayList(myLib.GetStudentMachineNamesForClassId(lookupKey.ToString()));

                    int iindex = 0;
                    foreach (String ergebnis in resultList)
                    {
                        string key = string.Format("Student_{0}", iindex++);
                        WritePrivateProfileString(lookupKey.ToString(), key, ergebnis, iniFile);

                        Trace.Write(ergebnis);
                    }

                }
                else if (lookupType.ToString().Equals("StudentADNamesForClassId"))
                {
                    ArrayList resultList = new ArrayList(myLib.GetStudentADNamesForClassId(lookupKey.ToString()));

                    int iindex = 0;
                    foreach (String ergebnis in resultList)
                    {
                        string key = string.Format("Student_{0}", iindex++);
                        WritePrivateProfileString(lookupKey.ToString(), key, ergebnis, iniFile);

                        Trace.Write(ergebnis);
                    }
                }
                else if (lookupType.ToString().Equals("StudentLoginNamesForClass"))
                {
                    ArrayList resultList = new ArrayList(myLib.GetStudentLoginNamesForClass(lookupKey.ToString()));

                    int iindex = 0;
                    foreach (String ergebnis in resultList)
                    {
                        string key = string.Format("Student_{0}", iindex++);
                        WritePrivateProfileString(lookupKey.ToString(), key, ergebnis, iniFile);

                        Trace.Write(ergebnis);
                    }
                }
                else if (lookupType.ToString().Equals("StudentMachineNamesForClass"))
                {
                    ArrayList resultList = new ArrayList(myLib.GetStudentMachineNamesForClass(lookupKey.ToString()));

                    int iindex = 0;
                    foreach (String ergebnis in resultList)
                    {
                        string key = string.Format("Student_{0}", iindex++);
                        WritePrivateProfileString(lookupKey.ToString(), key, ergebnis, iniFile);

                        Trace.Write(ergebnis);
                    }
                }
                else if (lookupType.ToString().Equals("StudentADNamesForClass"))
                {
                    ArrayList resultList = new ArrayList(myLib.GetStudentADNamesForClass(lookupKey.ToString()));

                    int iindex = 0;
                    foreach (String ergebnis in resultList)
                    {
                        string key = string.Format("Student_{0}", iindex++);
                        WritePrivateProfileString(lookupKey.ToString(), key, ergebnis, iniFile);

                        Trace.Write(ergebnis);
                    }
                }
                else if (lookupType.ToString().Equals("Students"))
                {
                    // Students makes the same library call as StudentLoginNamesForClass and writes
                    // identical Student_N keys.
                    ArrayList resultList = new ArrayList(myLib.GetStudentLoginNamesForClass(lookupKey.ToString()));

                    int iindex = 0;
                    foreach (String ergebnis in resultList)
                    {
                        string key = string.Format("Student_{0}", iindex++);
                        WritePrivateProfileString(lookupKey.ToString(), key, ergebnis, iniFile);

                        Trace.Write(ergebnis);
                    }
                }
                else if (lookupType.ToString().Equals("StudentInfoByADName"))
                {
                    // One StudentInfo yields four fixed keys in the LookupKey section, written in
                    // this order. A null result would throw at the first field access, and then
                    // only the outer catch's Error key would be written.
                    StudentInfo ergebnis = myLib.GetStudentInfoByADName(lookupKey.ToString());

                    string key = "StudentInfo_IPAddress";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastaddress.ToString(), iniFile);

                    Trace.Write(ergebnis._lastaddress);

                    key = "StudentInfo_Channel";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastChannel.ToString(), iniFile);

                    Trace.Write(ergebnis._lastChannel);

                    key = "StudentInfo_Port";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastPort.ToString(), iniFile);

                    Trace.Write(ergebnis._lastPort);

                    key = "StudentInfo_LastLoadTime";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastloadtime.ToString(), iniFile);

                    Trace.Write(ergebnis._lastloadtime);

                }
                else if (lookupType.ToString().Equals("StudentInfoByMachineName"))
                {
                    StudentInfo ergebnis = myLib.GetStudentInfoByMachineName(lookupKey.ToString());

                    string key = "StudentInfo_IPAddress";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastaddress.ToString(), iniFile);

                    Trace.Write(ergebnis._lastaddress);

                    key = "StudentInfo_Channel";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastChannel.ToString(), iniFile);

                    Trace.Write(ergebnis._lastChannel);

                    key = "StudentInfo_Port";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastPort.ToString(), iniFile);

                    Trace.Write(ergebnis._lastPort);

                    key = "StudentInfo_LastLoadTime";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastloadtime.ToString(), iniFile);

                    Trace.Write(ergebnis._lastloadtime);

                }
                else if (lookupType.ToString().Equals("StudentInfoByLoginName"))
                {
                    StudentInfo ergebnis = myLib.GetStudentInfoByLoginName(lookupKey.ToString());

                    string key = "StudentInfo_IPAddress";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastaddress.ToString(), iniFile);

                    Trace.Write(ergebnis._lastaddress);

                    key = "StudentInfo_Channel";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastChannel.ToString(), iniFile);

                    Trace.Write(ergebnis._lastChannel);

                    key = "StudentInfo_Port";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastPort.ToString(), iniFile);

                    Trace.Write(ergebnis._lastPort);

                    key = "StudentInfo_LastLoadTime";
                    WritePrivateProfileString(lookupKey.ToString(), key, ergebnis._lastloadtime.ToString(), iniFile);

                    Trace.Write(ergebnis._lastloadtime);


                }
                 else if (lookupType.ToString().Equals("ChannelForTeacher"))
                {
                    // The channel number is stored as its decimal text under Channel; for example,
                    // 7 is written as "7".
                    int ergebnis = myLib.GetTeacherChannel(lookupKey.ToString());

                    WritePrivateProfileString(lookupKey.ToString(), "Channel", ergebnis.ToString(), iniFile);

                    Trace.Write(ergebnis);
                }
                 else if (lookupType.ToString().Equals("HomeFolderForStudent"))
                {
                    // The folder string is written exactly as returned under the Folder key.
                    string ergebnis = myLib.GetHomeFolder(lookupKey.ToString());

                    WritePrivateProfileString(lookupKey.ToString(), "Folder", ergebnis, iniFile);

                    Trace.Write(ergebnis);

                }
                }
            }
            catch (Exception e)
            {
                // A WebException is recorded as the fixed code 4 rather than its message, which
                // lets whoever reads the file tell network failures apart from other errors.
                if (e is System.Net.WebException)
                {
                    WritePrivateProfileString(lookupKey.ToString(), "Error", "4", iniFile);
                }
                else
                {
                    // Any other exception, including a failed cast or a null result above, stores
                    // its message. The section is the LookupKey, which is non-empty here because
                    // all work inside the try follows that check.
                    WritePrivateProfileString(lookupKey.ToString(), "Error", e.Message, iniFile);
                }

                Trace.Write(e.Message);
            }
           
            // No form was shown and no message loop was started. Main returns right after this
            // call, which ends the process.
            Application.Exit();

        }
    }
}
