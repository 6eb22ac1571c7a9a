/*
 * Stores objects with the XDb store and reopens the file between steps to check what was really
 * saved. A Settings object owns a Comports object, and saving the parent must replace the stored
 * copy of the child. Deleting the parent with true removes both. Each test removes its files in
 * finally, so a failed assertion leaves nothing behind.
 */
using System.Diagnostics;
using System.IO;
using CytaLio;
using CytaLio.ITS;
using CytaLio.XDb;
using Xunit;

namespace Tests.CytaLio
{
    /// <summary>
    /// The XDb store with an object that holds another XDb object. XDb takes a bare file name
    /// under Mono (its root element is the text after the last backslash).
    /// </summary>
    [Collection("Bus")]
    public class XDbTests
    {
        [Fact]
        public void SavesReplaceTheStoredCopyOfNestedObjects()
        {
            // The process id keeps the file name unique to this run.
            string file = "XDbTest" + Process.GetCurrentProcess().Id + ".xml";
            try
            {
                XDbBase.OpenDb(file);
                new Settings { DeviceAddress = 0xD1, PortSettings = new Comports("COM3") }.Save();

                XDbBase.OpenDb(file);
                Settings settings = XDbBase.GetSingle<Settings>(s => true);
                // Only the nested object changes, and saving the parent must write that change.
                settings.PortSettings.PortName = "COM7";
                settings.Save();

                XDbBase.OpenDb(file);
                Assert.Equal(0xD1, Assert.Single(XDbBase.Search<Settings>(s => true)).DeviceAddress);
                // Exactly one Comports remains, so the old COM3 copy was replaced rather than
                // added alongside.
                Assert.Equal("COM7", Assert.Single(XDbBase.Search<Comports>(c => true)).PortName);
                // The string-query form of Search must agree with the predicate form.
                Assert.Single(XDbBase.Search<Comports>("PortName='COM7'"));
                Assert.Empty(XDbBase.Search<Comports>("PortName='COM3'"));

                // Delete(true) also removes the nested Comports, as the empty searches after
                // reopening show.
                XDbBase.GetSingle<Settings>(s => true).Delete(true);
                XDbBase.OpenDb(file);
                Assert.Empty(XDbBase.Search<Settings>(s => true));
                Assert.Empty(XDbBase.Search<Comports>(c => true));
            }
            finally
            {
                XDbBase.CloseDb();
                File.Delete(file);
            }
        }

        [Fact]
        public void AnyFileNameOpensAndARenamedFileKeepsItsObjects()
        {
            // The name starts with a digit and contains a space, to check that such a name still
            // opens.
            string file = "1 XDbTest" + Process.GetCurrentProcess().Id + ".xml", renamed = "Renamed" + file;
            try
            {
                XDbBase.OpenDb(file);
                new Comports("COM5").Save();
                // The object must already be written to disk at Save, since the file is moved
                // without closing the store.
                File.Move(file, renamed);

                XDbBase.OpenDb(renamed);
                Assert.Equal("COM5", Assert.Single(XDbBase.Search<Comports>("PortName='COM5'")).PortName);
            }
            finally
            {
                // Both names are deleted, since either may exist depending on where the test
                // stopped.
                XDbBase.CloseDb();
                File.Delete(file);
                File.Delete(renamed);
            }
        }
    }
}
