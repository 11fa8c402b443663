/*
 * Checks two BaseFeed behaviours through TestFeed, whose DoWork does nothing and whose
 * ProcessFeedFile only records the current file name: how the export file name is built from task
 * parameters, run time and the zero-quantity flag, and that ProcessFiles hands over each listed
 * file in order.
 */
using System;
using System.Collections.Generic;
using SyteFen.BLL;
using Xunit;

namespace SyteFen.Tests
{
    public class TestFeed : BaseFeed
    {
        public List<string> Processed = new List<string>();

        public override void DoWork()
        {
        }

        public override void ProcessFeedFile()
        {
            Processed.Add(CurrentFileNameToProcess);
        }
    }

    public class FileTransferTests
    {
        [Fact]
        public void ZeroQuantityExportIsMarkedInTheFileName()
        {
            var feed = new TestFeed { ZeroQtyExport = true, CurrentTaskRunDate = new DateTime(2026, 12, 18, 9, 5, 0) };
            feed.TaskParams.Add("ExportFileName", "Inventory");
            feed.TaskParams.Add("LocalFileExtension", ".csv");
            // Expected form: ExportFileName, the run date as yyyyMMdd, the run time as HHmm and
            // the _Zero marker, joined by underscores, then LocalFileExtension.
            Assert.Equal("Inventory_20261218_0905_Zero.csv", feed.ExportFileNameAndExtension);
        }

        [Fact]
        public void FeedProcessesEachDownloadedFile()
        {
            var feed = new TestFeed { TaskErrors = new List<string>(), filesToProcess = new List<string> { "a.txt", "b.txt" } };
            feed.Initialize();
            feed.ProcessFiles();
            Assert.Equal(new[] { "a.txt", "b.txt" }, feed.Processed);
        }
    }
}
