/*
 * Lets the user drop files and folders onto a grid that is bound to the shared source-file list of
 * IRSourceFileManager. Each dropped path is expanded recursively, and every file path not yet in
 * the list is wrapped in an IRSourceFile and appended. When IRDeviceManager is in ReadyToTransfer,
 * each new file is also handed to every device straight away. ProgressForegroundConverter colours
 * a progress value by whether it has reached completion.
 */
using BDUT.Backend;
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.IO;

namespace BDUT.UI.Main_Window
{
    /// <summary>
    /// Interaction logic for IRSourceFilesControl.xaml
    /// </summary>
    public partial class IRSourceFilesControl : UserControl
    {
        public IRSourceFilesControl()
        {
            InitializeComponent();

            dg_sourceFiles.ItemsSource = IRSourceFileManager.Instance.SourceFiles;
        }

        /// <summary>
        /// Directories add no entry of their own; the method descends into their subfolders first,
        /// then their files, so only file paths reach the duplicate check.
        /// </summary>
        private void AddFilePathToSourceList(string filePath)
        {
            if (Directory.Exists( filePath))
            {
                foreach (string subPath in Directory.GetDirectories(filePath))
                {
                    AddFilePathToSourceList(subPath);
                }

                foreach (string subFilePath in Directory.GetFiles(filePath))
                {
                    AddFilePathToSourceList(subFilePath);
                }
            }
            else
            {
                // Duplicates are found by exact string comparison of paths, using a linear scan
                // over the whole list for each file.
                bool alreadyAddedPath = false;

                foreach(IRSourceFile sourceFile in IRSourceFileManager.Instance.SourceFiles)
                {
                    if(sourceFile.Path == filePath)
                    {
                        alreadyAddedPath = true;
                        break;
                    }
                }

                if(!alreadyAddedPath)
                {
                    IRSourceFile file = new IRSourceFile(filePath);

                    IRSourceFileManager.Instance.SourceFiles.Add(file);

                    // In any other transfer state, the file only joins the list and no device
                    // receives it here.
                    if(IRDeviceManager.Instance.CurrentTransferState == IRDeviceManager.TransferState.ReadyToTransfer)
                    {
                        IRSourceFile[] newFiles = new IRSourceFile[]{file};
                        foreach (IRDevice device in IRDeviceManager.Instance.Devices)
                        {
                            device.AddFiles(newFiles);
                        }
                    }
                }

                // This also runs for skipped duplicates, so the drag hint shows only while the
                // list is empty, and the go button is refreshed after each file.
                grid_DragFilesHere.Visibility = IRSourceFileManager.Instance.SourceFiles.Count > 0 ? Visibility.Hidden : Visibility.Visible;
                IRBottomControl.SharedInstance.UpdateGoButton();
            }

        }

        private void DataGrid_Drop_1(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // FileDrop data is an array of dropped paths, and each one may be a file or a
                // folder.
                string[] dragged = (string[])e.Data.GetData(DataFormats.FileDrop);

                foreach (string filePath in dragged)
                {
                    AddFilePathToSourceList(filePath);
                }
            }
        }
    }

    public class ProgressForegroundConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
          System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed double; for example, 0.5 gives ForestGreen, while 1.0 or
            // more gives DodgerBlue.
            return (double)value >= 1.0 ? Brushes.DodgerBlue : Brushes.ForestGreen;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            // The converter is one-way, so any binding that writes back through it throws.
            throw new NotImplementedException();
        }
    }
}
