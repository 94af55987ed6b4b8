/*
 * Handles the files behind a recorded sample. It names new outputs so they don't collide, moves a
 * finished recording and its left and right companion files from a working folder into place,
 * copies an existing sample back into the working folder, and renames files or empties folders. A
 * sample is a main audio file plus two siblings with _L and _R before the extension.
 * CopyAudioRecordFilesToWorkingFolder copies those siblings as .bmp files, and
 * CopyAudioRecordFiles copies back whichever working files it finds. Most methods report failure
 * through a returned string, bool or result code rather than by throwing.
 */
using DAL;
using DAL.Interfaces;
using static EW.Enums;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using Models;
using SamplePlayer.Messages.SystemMessages;
using SamplePlayer.Properties;
using SamplePlayer.Services.SystemServices;
using System;
using System.IO;
using System.Windows;

namespace SamplePlayer.Services.IOServices
{
    public class FileService
    {
        #region Constructor

        public FileService(): base()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The user records on a new sample by first opening the sample then recording.
        /// When the user records again on the same sample, the first recording is still open.
        /// A tilde (~) is prepended onto it when the recording is first opened the first time
        /// in this session.
        /// Consequently, when the sample is complete and is OK'ed by the user, the tilda
        /// must be removed before the path is stored in the database
        /// </summary>
        /// <param name="strFilePath"></param>
        public void RemoveTildeFromFileName(string strFilePath)
        {
            if (Path.GetFileName(strFilePath).StartsWith("~") == false)
                return;

            //get the file path without the tilde at the start of the file name
            var strNewFilePath = Path.Combine(Path.GetDirectoryName(strFilePath), Path.GetFileName(strFilePath).Substring(1));

            //if this file currently exists in the sample folder,
            //then the recording was already added when the recording was initially opened
            if (File.Exists(strNewFilePath))
                return;

            // Reached only when the name without the tilde is still free. A missing source is
            // logged to the console and otherwise ignored.
            if (!File.Exists(strFilePath))
            {
                Console.WriteLine("File Not found");
                return;
            }
            try
            {
                // If an IOException occurs, for example when the file is in use, the tilde name
                // stays in place. Other exception types propagate to the caller.
                File.Move(strFilePath, strNewFilePath);
            }
            catch (IOException)
            {
                Console.WriteLine("Error writing file");
            }
        }
        /// <summary>
        /// Checks the intended output file does not already exist.
        /// If it does exist, the new output file is renamed (n)
        /// </summary>
        /// <param name="fileLocation"></param>
        /// <param name="fileName"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        public string FileExistCheck(string fileLocation, string fileName, string extension)
        {
            //if the intended folder does not exist, create it
            if (!Directory.Exists(fileLocation))
            {
                // Creates the target folder when it is missing, through CreateFolderService, which
                // logs failures instead of throwing.
                CreateFolderService cfs = new CreateFolderService();
                cfs.CreateFolder(fileLocation);
            }

            if (File.Exists(fileLocation + "\\" + fileName + "." + extension))
            {
                // Numbering starts at 2 and changes only the base name. If take.wav and
                // take(2).wav exist, the loop tries take(3) and returns "take(3)" without the
                // extension. If the plain name is free, it comes back unchanged.
                int i = 2;
                string numberedName = fileName + "(" + i + ")";
                while (File.Exists(fileLocation + "\\" + numberedName + "." + extension))
                {
                    i++;
                    numberedName = fileName + "(" + i + ")";
                }
                fileName = numberedName;
            }
            return fileName;
        }

        /// <summary>
        /// Deletes files only, not subfolders. It stops at the first failure and returns the
        /// exception text, and files already deleted stay deleted. An empty string means every file
        /// was removed.
        /// </summary>
        public string DeleteAllFilesInFolder(string folderToEmpty)
        {
            try
            {
                System.IO.DirectoryInfo di = new DirectoryInfo(folderToEmpty);
                foreach (FileInfo file in di.EnumerateFiles())
                {
                    file.Delete();
                }
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            return "";
        }

        /// <summary>
        /// Moves a finished recording from the working folder to audioInfo.SampleFileLocation.
        /// Working files are recognised by name: "~EW_Working" with any extension becomes the
        /// target itself, and "~EW_Working_L" and "~EW_Working_R" become siblings named after the
        /// target. On OK, value holds the final path, which differs from SampleFileLocation if the
        /// user chose a new name. On ERROR it holds the message, and on DUPLICATE_FILE it stays
        /// empty.
        /// </summary>
        public FILE_SAVE_RESULT CopyAudioRecordFiles(string workingFolder, AudioInfo audioInfo, out string value)
        {
            value = "";

            //The directory in which the recorded file is to be saved
            string recordingDirectory = System.IO.Path.GetDirectoryName(audioInfo.SampleFileLocation);

            //Create the directory if it does not exist
            if (!Directory.Exists(recordingDirectory))
            {
                try
                {
                    Directory.CreateDirectory(recordingDirectory);
                }
                catch (Exception)
                {
                    string msg="Could not create directory '" + recordingDirectory + "'.";
                    System.Windows.Forms.MessageBox.Show(msg,"Error", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                    value = msg;
                    // Directory creation failed, so nothing has been copied yet.
                    return FILE_SAVE_RESULT.ERROR;
                }
            }

            //The target recording file
            string targetRecordingFile = audioInfo.SampleFileLocation;

            //Copy Files From Working Folder
            var dir = new DirectoryInfo(workingFolder);
            try
            {
                foreach (FileInfo file in dir.EnumerateFiles())
                {
                    try
                    {
                        string ext = file.Extension;
                        // The extension is taken from each file, so the main working file matches
                        // whatever its extension is.
                        if (file.Name == "~EW_Working" + ext)
                        {
                            if (File.Exists(targetRecordingFile))
                            {
                                // Yes overwrites the existing file, No opens a Save As dialog for
                                // a new name, and Cancel gives up with DUPLICATE_FILE.
                                MessageBoxResult res = MessageBox.Show("The file '" + Path.GetFileName(targetRecordingFile) + " already exists.\nDo you want to overwrite it?", "Overwrite?", MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                                if (res == MessageBoxResult.No)
                                {
                                    var saveFileDialog = new System.Windows.Forms.SaveFileDialog()
                                    {
                                        InitialDirectory = recordingDirectory,
                                        Title = "Save As...",
                                        FileName = System.IO.Path.GetFileNameWithoutExtension(targetRecordingFile),
                                        Filter = "Wave file (*.wav)|*.wav|All files (*.*)|*.*",
                                        DefaultExt = ".wav"
                                    };

                                    if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                                    {
                                        // From here on, _L and _R copies are named after the
                                        // chosen file. Any that were already copied earlier in the
                                        // enumeration used the original name.
                                        targetRecordingFile = saveFileDialog.FileName;
                                        recordingDirectory = Path.GetDirectoryName(targetRecordingFile);
                                        //delete if exists
                                        if (File.Exists(targetRecordingFile))
                                        {
                                            // Deleted because File.Copy below is called without
                                            // overwrite and would otherwise throw.
                                            File.Delete(targetRecordingFile);
                                        }
                                        saveFileDialog.Dispose();
                                    }
                                    else
                                    {
                                        saveFileDialog.Dispose();
                                        return FILE_SAVE_RESULT.DUPLICATE_FILE;
                                    }
                                }
                                else if (res == MessageBoxResult.Cancel)
                                {
                                    return FILE_SAVE_RESULT.DUPLICATE_FILE;
                                }
                                else
                                {
                                    File.Delete(targetRecordingFile);
                                }
                            }
                            File.Copy(file.FullName, targetRecordingFile);
                        }
                        else if (file.Name == "~EW_Working_L" + ext)
                        {
                            // ChangeExtension with null drops the extension. A target of
                            // D:\s\take.wav with the working file ~EW_Working_L.bmp gives
                            // D:\s\take_L.bmp.
                            string L = System.IO.Path.ChangeExtension(targetRecordingFile, null) + "_L" + ext;
                            if (File.Exists(L))
                            {
                                File.Delete(L);
                            }
                            File.Copy(file.FullName, L,true);
                        }
                        else if (file.Name == "~EW_Working_R" + ext)
                        {
                            string R = System.IO.Path.ChangeExtension(targetRecordingFile, null) + "_R" + ext;
                            if (File.Exists(R))
                            {
                                File.Delete(R);
                            }
                            File.Copy(file.FullName, R);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure on any one file stops the loop, and files already copied stay
                        // at their targets.
                        value = "Error\n\n" + ex;
                        return FILE_SAVE_RESULT.ERROR;
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches failures of the enumeration itself, for example a working folder that
                // doesn't exist.
                value = "Error\n\n" + ex;
                return FILE_SAVE_RESULT.ERROR;
            }

            value = targetRecordingFile;
            return FILE_SAVE_RESULT.OK;
        }

        /// <summary>
        /// Reverse of CopyAudioRecordFiles: copies the sample to workingSampleLocation and its
        /// _L.bmp and _R.bmp siblings next to it. It returns false at the first failure, which can
        /// leave the main file copied without its siblings.
        /// </summary>
        public bool CopyAudioRecordFilesToWorkingFolder(AudioInfo audioInfo, string workingSampleLocation)
        {
            string ext = Path.GetExtension(audioInfo.SampleFileLocation);
            try
            {
                string target = workingSampleLocation;
                if (File.Exists(target))
                {
                    File.Delete(target);
                }
                File.Copy(audioInfo.SampleFileLocation, target);
            }
            catch (Exception)
            {
                return false;
            }

            try
            {
                string L, R;
                L = Path.ChangeExtension(workingSampleLocation, null) + "_L.bmp";
                R = Path.ChangeExtension(workingSampleLocation, null) + "_R.bmp";

                //Delete the files presently there in the working folder (should always be none)
                if (File.Exists(L))
                {
                    File.Delete(L);
                }
                if (File.Exists(R))
                {
                    File.Delete(R);
                }
                //Copy from the sample folder to the working folder
                File.Copy((Path.ChangeExtension(audioInfo.SampleFileLocation, null) + "_L.bmp"), L);

                File.Copy((Path.ChangeExtension(audioInfo.SampleFileLocation, null) + "_R.bmp"), R);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Moves source to target. With deleteExistingTarget, an existing target is replaced.
        /// Otherwise a free name is found by appending ~1, ~2 and so on, so if take.wav and
        /// take~1.wav exist the file lands at take~2.wav. Returns the exception text on failure and
        /// an empty string on success.
        /// </summary>
        public string Rename(string source, string target, bool deleteExistingTarget)
        {
            try
            {
                int i = 1;
                string newTarget = target;
                if (deleteExistingTarget && File.Exists(target))
                {
                    File.Delete(target);
                }
                else
                {
                    while (File.Exists(newTarget))
                    {
                        string tmp = Path.GetFileNameWithoutExtension(target) + "~" + i.ToString();
                        newTarget = Path.GetDirectoryName(target) + "\\" + tmp + Path.GetExtension(target);
                        i++;
                    }
                }
                File.Move(source, newTarget);

            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            return "";
        }
    
        #endregion
    }
}
