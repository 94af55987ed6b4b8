/*
 * Creates a folder if it is missing and reports the outcome as a string: empty on success or when
 * the folder already exists, and the exception message on failure. Failures are also written to
 * the console.
 */
using System;
using System.IO;

namespace SamplePlayer.Services.IOServices
{
    public class CreateFolderService 
    {
        #region constructors
        public CreateFolderService()
        : base()
        {
        }
        #endregion
        #region methods
        public string CreateFolder(string folderToCreate)
        {
            try
            {
                if (Directory.Exists(folderToCreate)) { return ""; }
                Directory.CreateDirectory(folderToCreate);
                return "";
            }
            catch (Exception ex)
            {
                //log error
                ReportFailure(folderToCreate, ex.Message);
                return ex.Message.ToString();
            }
            finally
            {
                // Runs after both the success and the failure paths, so a failed creation is
                // reported twice: once with the exception message and once here with an empty one.
                if (!Directory.Exists(folderToCreate)) //now check!!
                {
                    //log error
                    ReportFailure(folderToCreate, "");
                }
            }
        }

        private void ReportFailure(string folderToCreate, string message)
        {
            Console.WriteLine("The required file folder is not available! \n" + folderToCreate + "\n\n" + message);
        }
        #endregion
    }
}
