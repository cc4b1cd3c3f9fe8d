/*
 * Writes timestamped lines to a shared log file and loads document profiles into memory. PrintThis
 * serializes all log writes on obj_PrintThis and shares m_logstream and OutputLogOpen across
 * calls. It renames the log once it passes 50 MiB, and every other method here reports through it.
 * readprofileFiles walks the profile directory and hands each .reg file to readREGprofileFiles,
 * which imports it into the registry with reg.exe before storing an AiqaDocConfig in ProfilesHash
 * by name. OrbotoolforVengineParser splits a dot-delimited MICR string into fields, caches a
 * rebuilt line in TransitHash and returns a zero-padded form.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;

using OrboInfra;
using OrboInfra.Results;
using System.Collections;
using System.Security.Cryptography.X509Certificates;

namespace OrboMain
{
    public partial class VelsaZa
    {
        /// <summary>
        /// Writes Message only when the configured GlobalConfigFile.TraceLevel is at least
        /// TraceLevel. A level 0 message prints under any non-negative setting, while a level 3
        /// message is skipped at setting 2. A positive RC adds the text orbocar_perror gives for
        /// that code; zero or negative RC, such as the -1 callers here pass, logs Message alone.
        /// </summary>
        public void PrintThis(int TraceLevel, int RC, string Message)
        {
            string strerror = "";
            DateTime currenttime;
            string backupfilename;
            string ErrorString;
            try
            {
                currenttime = System.DateTime.Now;
                // Rotation suffix of underscore-joined year, month, day, hour, minute and second,
                // none of them zero-padded.
                backupfilename = "" + "_" + currenttime.Date.Year + "_" + currenttime.Month + "_" + currenttime.Day + "_" + currenttime.Hour + "_" + currenttime.Minute + "_" + currenttime.Second;
                // One lock guards the writer and the OutputLogOpen flag; the recursive call in the
                // inner catch re-enters it on the same thread, which a Monitor-based lock allows.
                lock (obj_PrintThis)
                {
                    // A line written in this branch closes the writer again, so the next call also
                    // comes this way.
                    if ((m_logstream == null) && (OutputLogOpen == false) && (GlobalConfigFile.Logfile != null))
                    {
                        try
                        {
                            if (GlobalConfigFile.Logfile.EndsWith("\\"))
                            {
                                // Drops one trailing backslash so the writer is given a file path.
                                GlobalConfigFile.Logfile = GlobalConfigFile.Logfile.Remove(GlobalConfigFile.Logfile.Length - 1);
                            }

                            if ((LogFile.Exists) && (LogFile != null))
                            {
                                // 52428800 bytes is 50 MiB; a larger file is renamed to its full
                                // name plus the time suffix before the writer below opens
                                // GlobalConfigFile.Logfile in append mode.
                                if (LogFile.Length > 52428800)
                                {
                                    File.Move(LogFile.FullName, (LogFile.FullName + backupfilename));
                                    // Refresh updates the cached Exists and Length of LogFile
                                    // after the rename.
                                    LogFile.Refresh();
                                }

                            } // if the logfile exists
                            m_logstream = new StreamWriter(GlobalConfigFile.Logfile, true);
                            OutputLogOpen = true;
                            if (GlobalConfigFile.TraceLevel >= TraceLevel)
                            {
                                if (RC > 0) // got an error code
                                {
                                    Orbocar.orbocar_perror(RC, out strerror, 2048);
                                    // The u format writes yyyy-MM-dd HH:mm:ssZ; the local time is
                                    // printed as is with a trailing Z, not converted to UTC.
                                    m_logstream.WriteLine("{0:u}  " + Message + " {1}", currenttime, strerror);
                                    m_logstream.Flush();
                                    m_logstream.Close();
                                    m_logstream = null;
                                    OutputLogOpen = false;


                                }
                                else // no error code, just print
                                {
                                    m_logstream.WriteLine("{0:u}  " + Message, currenttime);
                                    m_logstream.Flush();
                                    m_logstream.Close();
                                    m_logstream = null;
                                    OutputLogOpen = false;

                                }
                            } // trace level is high enough to output the desired information
                        } // end of try
                        catch (Exception excepterror)
                        {
                            // Any failure above is appended to a sibling file named after Logfile
                            // with Error added.
                            m_logstream = new StreamWriter((GlobalConfigFile.Logfile + "Error"), true);
                            OutputLogOpen = true;
                            m_logstream.WriteLine(("(0:u)  Exception caught in PrintThis, Orig = " + Message + "| Exception = " + excepterror));
                            m_logstream.Flush();
                            OutputLogOpen = true;
                            // With the Error writer now open, this re-entry takes the else-if
                            // branch, which writes Closing Log when the configured level is 1 or
                            // more.
                            PrintThis(1, -1, "Closing Log");
                            m_logstream.Close();
                            m_logstream = null;
                            OutputLogOpen = false;

                        } // end of catch.

                    } // end of finding out whether to print out the message before even wtiting to file.
                    // Writes through a writer left open by an earlier call: one opened without
                    // writing a line, because the level was too low, stays open for later calls.
                    else if (GlobalConfigFile.TraceLevel >= TraceLevel)
                    {
                        if ((LogFile.Exists) && (LogFile != null))
                        {
                            if (LogFile.Length > 52428800)
                            {
                                // Closing first releases the file so it can be renamed; a new
                                // writer is then opened at GlobalConfigFile.Logfile in append
                                // mode.
                                m_logstream.Flush();
                                m_logstream.Close();
                                m_logstream = null;
                                OutputLogOpen = false;
                                File.Move(LogFile.FullName, (LogFile.FullName + backupfilename));
                                m_logstream = new StreamWriter(GlobalConfigFile.Logfile, true);
                                LogFile.Refresh();
                            }

                        } // if the file exists and we are still adding text to it

                        if (RC > 0) // got an error code
                        {
                            try
                            {
                                Orbocar.orbocar_perror(RC, out strerror, 2048);
                                m_logstream.WriteLine("{0:u}  " + Message + " {1}", currenttime, strerror);
                                m_logstream.Flush();

                            }
                            catch (Exception txtexcep)
                            {
                                // A failed write is reported through the same writer.
                                m_logstream.WriteLine("(0:u)  Exception caugt in 20.200 " + txtexcep);
                            }


                        }
                        else // no error code, just print
                        {
                            try
                            {
                                m_logstream.WriteLine("{0:u}  " + Message, currenttime);
                                m_logstream.Flush();

                            }
                            catch (Exception txtexcup2)
                            {
                                m_logstream.WriteLine("(0:u)  Exception caugt in 20.200 " + txtexcup2);
                            }

                        }
                    } // if message trace level is low enough to print the message.

                } // end of lock

                RC = 0;
            }
            catch (Exception excepterror)
            {
                // Reached when a step outside the inner try fails, such as a write in the else-if
                // branch; the message and stack go to the main log, whose writer is opened if
                // needed and then left open.
                ErrorString = String.Format("Print-This exception: Message={0} Stack={1}", excepterror.Message, excepterror.StackTrace);
                lock (obj_PrintThis)
                {
                    if (m_logstream == null)
                    {
                        m_logstream = new StreamWriter(GlobalConfigFile.Logfile, true);
                        OutputLogOpen = true;
                    }
                    m_logstream.WriteLine(ErrorString);
                    m_logstream.Flush();
                }
            } // end of major catch
        }

        /// <summary>
        /// Splits orig_micr on dots into account, routing, serial and auxiliary fields in that
        /// order. It returns them without dashes, zero-padded to 9, 6, 10 and 16 characters and
        /// dot-joined. An exception is logged and yields an empty string.
        /// </summary>
        private string OrbotoolforVengineParser(string DocID, string orig_micr)
        {
            string acc = "";
            string rt = "";
            string serial = "";
            string aux = "";
            ArrayList rt_data = new System.Collections.ArrayList();
            string micrline = "";
            string returnvalue = "";

            int dotlocation = 0;
            // The appended dot ends the last field so each IndexOf finds a terminator; fewer dots
            // leave the later fields empty, and a null input becomes just the dot, leaving every
            // field empty.
            orig_micr += ".";
            try
            {
                dotlocation = orig_micr.IndexOf(".");
                if (dotlocation >= 0)
                {
                    acc = orig_micr.Substring(0, dotlocation);
                    orig_micr = orig_micr.Remove(0, (dotlocation + 1));
                }

                dotlocation = orig_micr.IndexOf(".");
                if (dotlocation >= 0)
                {
                    rt = orig_micr.Substring(0, dotlocation);
                    orig_micr = orig_micr.Remove(0, (dotlocation + 1));
                }

                dotlocation = orig_micr.IndexOf(".");
                if (dotlocation >= 0)
                {
                    serial = orig_micr.Substring(0, dotlocation);
                    orig_micr = orig_micr.Remove(0, (dotlocation + 1));
                }
                dotlocation = orig_micr.IndexOf(".");
                if (dotlocation >= 0)
                {
                    aux = orig_micr.Substring(0, dotlocation);
                    orig_micr = orig_micr.Remove(0, (dotlocation + 1));
                }

                // For 123.45.6789 the fields are acc 123, rt 45, serial 6789 and an empty aux,
                // giving the line X6789XT123T45; each part is added only when its field is
                // non-empty.
                if (serial != "")
                {
                    micrline = micrline + "X" + serial + "X";
                }
                if (acc != "")
                {
                    micrline = micrline + "T" + acc + "T";
                }

                if (aux != "")
                {
                    micrline = micrline + aux + "U";
                }
                if (rt != "")
                {
                    micrline += rt;
                }

                micrline = micrline.Replace("?", "");
                micrline = micrline.Replace("@", "");
                // The list holds serial, account, auxiliary, routing and the rebuilt line at
                // indexes 0 to 4; these fields still carry dashes, @ and ?, which are only
                // stripped from the line and the return value.
                rt_data.Insert(0, serial);
                rt_data.Insert(1, acc);
                rt_data.Insert(2, aux);
                rt_data.Insert(3, rt);
                rt_data.Insert(4, micrline);

                // Only the first call for a DocID is stored; later calls with the same DocID leave
                // the cached list unchanged.
                if (!(TransitHash.Contains(DocID)))
                {
                    TransitHash.Add(DocID, rt_data);
                }


                acc = acc.Replace("-", "");
                // PadLeft never truncates, so a longer field passes through whole; the example
                // above returns 000000123.000045.0000006789.0000000000000000.
                acc = acc.PadLeft(9, '0');

                rt = rt.Replace("-", "");
                rt = rt.PadLeft(6, '0');

                serial = serial.Replace("-", "");
                serial = serial.PadLeft(10, '0');

                aux = aux.Replace("-", "");
                aux = aux.PadLeft(16, '0');

                returnvalue = acc + "." + rt + "." + serial + "." + aux;
                // Spaces, @ and ? are removed after padding, so a field containing them ends up
                // shorter than its padded width.
                returnvalue = returnvalue.Replace("@", "");
                returnvalue = returnvalue.Replace(" ", "");
                returnvalue = returnvalue.Replace("?", "");
            } // end of try
            catch (Exception excp)
            {
                PrintThis(0, -1, "Exception Caught at 10.000 " + excp);
            }
            return returnvalue;
        }
        /// <summary>
        /// Loads every .reg and .xml file in the IQUAProfiles directory, matching extensions
        /// case-insensitively. RC is overwritten per file, so the result is that of the last
        /// profile read. It stays -999 when the directory is missing or holds no matching file.
        /// </summary>
        private int readprofileFiles()
        {
            int RC = -999;
            DirectoryInfo ProfileDirectory;
            FileInfo[] allfiles;
            try
            {
                ProfileDirectory = new DirectoryInfo(GlobalConfigFile.IQUAProfiles);
                if (ProfileDirectory.Exists)
                {
                    allfiles = ProfileDirectory.GetFiles();
                    if (allfiles.Length > 0)
                    {
                        foreach (FileInfo curfile in allfiles)
                        {
                            if (curfile.Name.EndsWith(".reg", true, null))
                            {
                                PrintThis(1, -1, ("Found Profile " + curfile.Name + "  reading it in"));
                                RC = readREGprofileFiles(curfile);

                            }
                            if (curfile.Name.EndsWith(".xml", true, null))
                            {
                                PrintThis(1, -1, ("Found Profile " + curfile.Name + "  reading it in"));
                                RC = readXMLprofileFiles(curfile);
                            }
                        }
                    }
                    else
                    {
                        PrintThis(0, -1, ("Warning:  No IQUA Profile files found in directory = " + ProfileDirectory.ToString()));

                    }
                }
                else
                {
                    PrintThis(0, -1, ("ERROR: MISSING IQUA Profile Directory - check config.txt"));
                }
                return RC;
            }
            catch (Exception ex)
            {
                PrintThis(0, -1, "Exception Caught at 12.000 " + ex);
                return RC;
            }
        }
        /// <summary>
        /// Imports the file into the registry with reg.exe, passes a new AiqaDocConfig to
        /// OnlineOrboInst.GetAiqadocConfiguration and then to ReadRegistry, and stores that object
        /// in ProfilesHash. Returns 0 once stored and -999 after a logged exception.
        /// </summary>
        private int readREGprofileFiles(FileInfo file)
        {
            int RC = -999;
            try
            {
                OrboInfra.Results.AiqaDocConfig inputprof = new AiqaDocConfig();
                Process RegisterProcess = new System.Diagnostics.Process();
                RegisterProcess.EnableRaisingEvents = false;
                string regcommandstring = "";
                regcommandstring = "import \"" + file.FullName + "\"";
                RegisterProcess.StartInfo.FileName = "reg.exe";
                RegisterProcess.StartInfo.Arguments = regcommandstring;
                RegisterProcess.Start();
                if (RegisterProcess.HasExited.Equals(true))
                {
                    // it should have waited to exit, this shouldn't happen.
                }
                else
                {
                    // WaitForExit blocks until reg.exe ends, so the registry reads below run after
                    // the import; a process that has already exited skips the extra 100 ms pause.
                    RegisterProcess.WaitForExit();
                    System.Threading.Thread.Sleep(100);
                }
                RegisterProcess.Close();
                OnlineOrboInst.GetAiqadocConfiguration(inputprof);
                ReadRegistry(inputprof);
                string profilename = file.Name;
                // Removes every .reg occurrence case-sensitively, along with any quotes, so a file
                // named A.REG keeps its extension in the key.
                profilename = profilename.Replace(".reg", "");
                profilename = profilename.Replace("\"", "");

                // An existing key is replaced, so a later file with the same profile name wins.
                if (!ProfilesHash.ContainsKey(profilename))
                {
                    RC = 0;
                    ProfilesHash.Add(profilename, inputprof);
                }
                else
                {
                    ProfilesHash.Remove(profilename);
                    ProfilesHash.Add(profilename, inputprof);
                    RC = 0;
                }

            }
            catch (Exception ex)
            {
                PrintThis(3, -1, "Exception caught trying to read Reg Profile Into Memory :" + ex.Message);
            }


            return RC;
        }
    } // end of class
}
