/*
 * Tests the recognition API's object layer end to end: a session opened on a temporary folder
 * produces document tables, documents, page sets, channels and requests, and each test checks that
 * values and pages set on a document come back through a request's output fields. Every test
 * shares one session and one folder holding a small document table; Dispose closes the session
 * before deleting the folder. Most calls come in two forms, one that throws APIException and one
 * that returns it through an out parameter, and several tests check that both forms carry the same
 * error code.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using BrivoMex.CoreAI;
using BrivoMex.CoreAI.OOAPI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The BrivoMex.CoreAI jobs through the OOAPI classes, against the engine stand-in (stubs/native/A2iAProduct).
    /// </summary>
    public class CoreAITests : IDisposable
    {
        /// <summary>
        /// A fresh folder per test instance, so parallel or repeated runs never see each other's
        /// tables, images or dumps.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "coreai-" + Guid.NewGuid().ToString("N"));
        private readonly string tableFile;
        private readonly Session session;

        public CoreAITests()
        {
            Directory.CreateDirectory(dir);
            tableFile = Path.Combine(dir, "table.txt");
            // The table has a comment line, then "check" and then "  deposit  " padded with
            // spaces. Later tests show the comment is skipped, the padding is trimmed so
            // GetDocumentByName("deposit") finds it, and "check" is the default document.
            File.WriteAllText(tableFile, "# documents\ncheck\n  deposit  \n");
            // The session is opened on the folder holding the table; a session on a folder that
            // does not exist throws, as SessionGivesVersionsAndClosesTwice shows.
            session = new Session(dir);
        }

        public void Dispose()
        {
            // The session is closed before the folder is deleted, so the engine is no longer using
            // files inside it.
            session.Close();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Builds an in-memory image of the given size with one red pixel, so the encoded bytes are
        /// not all one colour. The tests compare these sizes and formats with the request's output
        /// fields.
        /// </summary>
        private static byte[] Image(int width, int height, ImageFormat format)
        {
            using (var bitmap = new Bitmap(width, height))
            using (var stream = new MemoryStream())
            {
                bitmap.SetPixel(1, 1, Color.Red);
                bitmap.Save(stream, format);
                return stream.ToArray();
            }
        }

        private string ImageFile(string name, int width, int height, ImageFormat format)
        {
            string file = Path.Combine(dir, name);
            File.WriteAllBytes(file, Image(width, height, format));
            return file;
        }

        [Fact]
        public void SessionGivesVersionsAndClosesTwice()
        {
            // Uses a second session so that closing it twice does not affect the shared one.
            var other = new Session(dir);
            Assert.Equal("native stand-in 1.0", other.GetEngineVersionString());
            Assert.Equal(API.VersionString, other.GetAPIVersionString());
            other.Close();
            // A second Close is accepted without error; only later use of the closed session
            // throws.
            other.Close();
            Assert.Throws<APIException>(() => other.CreateChannelParams());
            // The lower-level Engine class follows the same lifecycle: Init on a folder, Close,
            // and a Dispose that may be called twice.
            var engine = new Engine();
            engine.Init(dir);
            engine.Close();
            engine.Dispose();
            engine.Dispose();
            Assert.Throws<APIException>(() => new Session(Path.Combine(dir, "missing")));
        }

        [Fact]
        public void IdentifyRefusesEveryPassword()
        {
            var refused = Assert.Throws<APIException>(() => session.Identify("secret"));
            APIException status;
            session.Identify("", out status);
            Assert.Equal(refused.GetErrorCode(), status.GetErrorCode());
            Assert.Equal("identification refused", session.GetErrorMessage(refused.GetErrorCode()));
        }

        [Fact]
        public void ChannelsKeepTheirParametersAndSettings()
        {
            ChannelParameters parameters = session.CreateChannelParams();
            // Channel parameters keep numeric values by path; priority 3 set here is read back
            // unchanged.
            parameters.SetNumValue("Channel.priority", 3);
            Assert.Equal(3, parameters.GetNumValue("Channel.priority"));
            // OpenChannel with no arguments gives AnyTimeout; the overload on the next line sets
            // the mode and the two times (100 and 200) in one call.
            Assert.Equal(ResultMode.AnyTimeout, session.OpenChannel().GetResultMode());
            Channel channel = session.OpenChannel(parameters, 0, ResultMode.SpecificTimeout, 100, 200);
            Assert.Equal(ResultMode.SpecificTimeout, channel.GetResultMode());
            Assert.Equal(100, channel.GetMaxProcessTime());
            Assert.Equal(200, channel.GetMaxResponseTime());
            channel.SetResultMode(ResultMode.FIFOTimeout);
            channel.SetMaxProcessTime(300);
            channel.SetMaxResponseTime(400);
            // Every setter is checked by its getter below, including the background thread option.
            channel.SetBackgroundThreadConfig(ThreadOption.CheckTimeoutInBackground);
            Assert.Equal(ResultMode.FIFOTimeout, channel.GetResultMode());
            Assert.Equal(300, channel.GetMaxProcessTime());
            Assert.Equal(400, channel.GetMaxResponseTime());
            Assert.Equal(ThreadOption.CheckTimeoutInBackground, channel.GetBackgroundThreadConfig());
            channel.Close();
            parameters.Close();

            var engine = new Engine();
            engine.Init(dir);
            // The Engine layer works with numeric handles instead of objects: a parameter handle,
            // a channel opened without parameters and one opened with the parameter handle.
            ulong param = engine.CreateChannelParam(), plain = engine.OpenChannel(), withParam = engine.OpenChannelWithParam(param, 500);
            Func<ulong, long[]> settings = c => new[] { engine.GetResultMode(c), engine.GetMaxProcessTime(c), engine.GetMaxResponseTime(c) };
            // A channel opened without parameters starts in FIFOLegacy mode with both times 0,
            // unlike Channel.OpenChannel, which starts in AnyTimeout.
            Assert.Equal(new[] { Engine.ResultMode_FIFOLegacy, 0, 0 }, settings(plain));
            engine.CloseChannelParam(param);
            // The channel opened with parameters reports AnyTimeout with both times 0, and once
            // its parameter handle is closed, opening another channel with that handle throws
            // APIException.
            Assert.Equal(new object[] { Engine.ResultMode_AnyTimeout, 0L, 0L, typeof(APIException) },
                settings(withParam).Cast<object>().Concat(new[] { Record.Exception(() => engine.OpenChannelWithParam(param, 500)).GetType() }));
            engine.Dispose();
        }

        [Fact]
        public void DocumentsHoldValuesAndPages()
        {
            DocumentTable table = session.OpenDocumentTable(tableFile);
            Document document = table.GetDocumentByName("deposit");
            // One value of each kind is set: number, float, string with non-ASCII characters
            // including €, char, byte buffer and item count. Each is read back with its matching
            // getter.
            document.SetNumValue("Input.amount", 1234);
            document.SetFloatValue("Input.rate", 1.5f);
            document.SetStringValue("Input.payee", "Zoë Ünal €");
            document.SetCharValue("Input.kind", 'é');
            document.SetBufferValue("Input.raw", new byte[] { 0, 1, 2 });
            document.SetItemCount("Input.items", 4);
            Assert.Equal(1234, document.GetNumValue("Input.amount"));
            Assert.Equal(1.5f, document.GetFloatValue("Input.rate"));
            Assert.Equal("Zoë Ünal €", document.GetStringValue("Input.payee"));
            Assert.Equal('é', document.GetCharValue("Input.kind"));
            Assert.Equal(new byte[] { 0, 1, 2 }, document.GetBufferValue("Input.raw"));
            Assert.Equal(4u, document.GetItemCount("Input.items"));
            string[] paths = { "Input.amount", "Input.rate", "Input.payee", "Input.kind", "Input.items" };
            // The plain string form shows each value bare, and the item count shows as "4".
            Assert.Equal(new[] { "1234", "1.5", "Zoë Ünal €", "é", "4" }, paths.Select(p => document.GetValueAsString(p)));
            // The display form quotes strings, shows a char as its code point (é as U+00E9), an
            // item count as "[4 items]" and a buffer as its length, "<3 bytes>".
            Assert.Equal(new[] { "1234", "1.5", "\"Zoë Ünal €\"", "U+00E9", "[4 items]", "<3 bytes>" },
                paths.Concat(new[] { "Input.raw" }).Select(p => document.GetValueAsDisplayString(p)));
            document.SetStringValue("Input.memo", "1 < 2\n");
            // Output options escape a string: C escaping turns the newline into \n, and XML
            // escaping turns < into &lt; and the newline into &#xA;.
            Assert.Equal(new[] { "1 < 2\\n", "1 &lt; 2&#xA;" },
                new[] { StringOutput.EscapeC, StringOutput.EscapeXML }.Select(o => document.GetStringValueFormatted("Input.memo", o)));
            // Byte 0x80 is € in Windows-1252, so converting the buffer to UTF-8 gives "a<€".
            document.SetBufferValue("Input.note", new byte[] { (byte)'a', (byte)'<', 0x80 });
            // Options can also be given by name joined with "|", which here converts and then
            // XML-escapes. A string option applied to a number leaves "1234" unchanged.
            Assert.Equal(new[] { "a<€", "a&lt;€", "1234" }, new[] { document.GetValueAsStringFormatted("Input.note", StringOutput.BufferCP1252ToUTF8),
                document.GetValueAsStringFormatted("Input.note", "BufferCP1252ToUTF8|EscapeXML"), document.GetValueAsStringFormatted("Input.amount", StringOutput.EscapeC) });
            // The last argument limits length after escaping: 0 gives the whole quoted string,
            // while 8 keeps just "&quot;Zo", six characters of entity plus two letters.
            Assert.Equal(new[] { "\\\"Zoë Ünal €\\\"", "&quot;Zo" }, new[] { document.GetValueAsDisplayStringFormatted("Input.payee", StringOutput.EscapeC, 0),
                document.GetValueAsDisplayStringFormatted("Input.payee", StringOutput.EscapeXML, 8) });
            string written = Path.Combine(dir, "raw.bin");
            document.WriteBufferToFile("Input.raw", written);
            Assert.Equal(new byte[] { 0, 1, 2 }, File.ReadAllBytes(written));

            string png = ImageFile("page.png", 40, 30, ImageFormat.Png);
            // The page count reaches 4: page one from the PNG file, page two appended from a BMP
            // buffer by PageIndex.New, then one page from fromFile and all pages from fromBuffer.
            document.SetPageIFromFile(png);
            document.SetPageIFromBuffer(Image(20, 10, ImageFormat.Bmp), ImageType.FromContent, PageIndex.New);
            PagesSet fromFile = session.PageFromFile(png);
            PagesSet fromBuffer = session.PageFromBuffer(File.ReadAllBytes(png));
            document.AddPageFrom(fromFile);
            document.AddPagesFrom(fromBuffer);
            Assert.Equal(4u, document.GetPageCount());
            Document other = table.GetDefaultDocument();
            // Copying all four pages and then replacing index 1 from fromBuffer keeps the count at
            // 4.
            other.SetPagesFrom(document);
            other.SetPageIFrom(fromBuffer, 1);
            Assert.Equal(4u, other.GetPageCount());
            // SetPagesFromFile replaces the whole page set, so other drops to one page. Resizing
            // fromFile to 3 pages afterwards changes only fromFile.
            other.SetPagesFromFile(png);
            fromFile.SetPageCount(3);
            Assert.Equal(1u, other.GetPageCount());
            Assert.Equal(3u, fromFile.GetPageCount());
            // Naming BMP as the type of a PNG file fails instead of detecting the real format.
            Assert.Throws<APIException>(() => document.SetPageIFromFile(png, ImageType.BMP));

            // A bare file name like "page.png" is resolved against the relative image search
            // directory.
            session.SetRelativeImageSearchDir(dir);
            // Loading from the first to the last image of the one-page PNG gives one page, while
            // the BMP type fails and reports through the out parameter.
            PagesSet range = session.PagesFromFile("page.png", ImageType.PNG, ImageIndex.First, ImageIndex.Max);
            APIException notPng, notThere;
            session.PagesFromFile("page.png", ImageType.BMP, ImageIndex.First, ImageIndex.Max, out notPng);
            Assert.Equal(new object[] { 1u, true }, new object[] { range.GetPageCount(), notPng != null });
            // The search directory can point to a folder that does not exist: the getter returns
            // the path as set, and only the lookup reports an error.
            session.SetRelativeImageSearchDir(Path.Combine(dir, "elsewhere"));
            session.PageFromFile("page.png", ImageType.PNG, 0, out notThere);
            Assert.Equal(new object[] { Path.Combine(dir, "elsewhere"), true }, new object[] { session.GetRelativeImageSearchDir(), notThere != null });
        }

        [Fact]
        public void RequestsGiveResultsComputedFromTheirDocument()
        {
            Document document = session.OpenDocumentTable(tableFile).GetDefaultDocument();
            document.SetNumValue("Input.amount", 1234);
            byte[] bmp = Image(20, 10, ImageFormat.Bmp);
            document.SetPageIFromFile(ImageFile("page.png", 40, 30, ImageFormat.Png));
            // The second page is a BMP given as bytes with a MIME type, so the two pages differ in
            // format and size.
            document.SetPageIFromBuffer(bmp, ImageType.MIME_BMP, PageIndex.New);

            Channel anyOrder = session.OpenChannel();
            Request request = anyOrder.OpenRequest(document);
            RequestState state;
            // In the default any-order mode, GetResult hands back the very Request object that
            // finished. The next call with zero wait returns null and NoRequest, because no other
            // request is queued.
            Assert.Same(request, anyOrder.GetResult(WaitTime.GetResultDefault, out state));
            Assert.Equal(RequestState.Processed, state);
            Assert.Null(anyOrder.GetResult(0, out state));
            Assert.Equal(RequestState.NoRequest, state);
            // The request's outputs echo its input: the name of the default document, the input
            // amount, and per page the format, width and height.
            Assert.Equal("check", request.GetStringValue("Output.document"));
            Assert.Equal(1234, request.GetNumValue("Output.Input.amount"));
            Assert.Equal(2u, request.GetItemCount("Output.pages"));
            Assert.Equal("Png", request.GetStringValue("Output.pages[0].format"));
            Assert.Equal(40, request.GetNumValue("Output.pages[0].width"));
            Assert.Equal(30, request.GetNumValue("Output.pages[0].height"));
            Assert.Equal("Bmp", request.GetStringValue("Output.pages[1].format"));
            Assert.Equal(20, request.GetNumValue("Output.pages[1].width"));
            Assert.Equal(10, request.GetNumValue("Output.pages[1].height"));
            Assert.Equal(bmp.Length, request.GetNumValue("Output.pages[1].size"));
            uint a = 1, b = 0;
            // Adler-32 over the BMP bytes: a starts at 1 and b at 0, both taken modulo 65521, and
            // the result is b<<16|a. For bytes {1, 2}, a goes 2 then 4, b goes 2 then 6, so the
            // value is 6<<16|4 = 393220.
            foreach (byte x in bmp) { a = (a + x) % 65521; b = (b + a) % 65521; }
            Assert.Equal((long)(b << 16 | a), request.GetNumValue("Output.pages[1].checksum"));
            request.Close();

            // A channel in SpecificTimeout mode lets the caller ask one request for its own result
            // with Request.GetResult.
            Channel specific = session.OpenChannel(null, 0, ResultMode.SpecificTimeout);
            Request mine = specific.OpenRequest(document);
            // Before the result is fetched, the request can be found by the Processed state but
            // not by the Returned flag.
            ulong unreturned = specific.SearchOldRequest(0, (long)RequestState.Processed), returnedBefore = specific.SearchOldRequest(0, RequestFlag.Returned);
            Assert.Equal(RequestState.Processed, mine.GetResult());
            // After GetResult the same ID is found under ProcessedReturned. A search with first
            // argument 60000 and any state finds nothing here.
            Assert.Equal(new[] { mine.GetID(), 0UL, mine.GetID(), 0UL }, new[] { unreturned, returnedBefore,
                specific.SearchOldRequest(0, (long)RequestState.ProcessedReturned), specific.SearchOldRequest(60000, RequestStates.Any) });
            long created, started, stopped, returned;
            // The state call also returns timestamps: creation is positive and the return time is
            // not earlier than creation.
            Assert.Equal(RequestState.ProcessedReturned, mine.GetState(out created, out started, out stopped, out returned));
            Assert.True(created > 0 && returned >= created);
            Assert.Equal(0, mine.errorCode);
            specific.Close();
            mine.Close();
        }

        [Fact]
        public void ErrorsCarryTheEngineCodeAndText()
        {
            DocumentTable table = session.OpenDocumentTable(tableFile);
            // Asking for a name that is not in the table throws; the out overload reports the same
            // code, and the exception message starts with the session's text for that code.
            var missing = Assert.Throws<APIException>(() => table.GetDocumentByName("missing"));
            APIException status;
            table.GetDocumentByName("missing", out status);
            Assert.Equal(missing.GetErrorCode(), status.GetErrorCode());
            Assert.StartsWith(session.GetErrorMessage(missing.GetErrorCode()), missing.Message);
            Assert.Equal("document name not in the table", session.GetErrorMessage(missing.GetErrorCode()));

            Document empty = table.GetDefaultDocument();
            Channel channel = session.OpenChannel();
            // A request on a document with no pages does not fail when opened; the failure shows
            // only when its result is fetched.
            Request request = channel.OpenRequest(empty);
            Assert.Throws<APIException>(() => request.GetResult());
            RequestState state;
            // The channel still returns the failed request with state ProcessedWithError. The
            // request keeps a context text and an engine code, and the session turns that code
            // into its message.
            channel.GetResult(0, out state);
            Assert.Equal(RequestState.ProcessedWithError, state);
            Assert.Equal("the document has no page", request.errorContext);
            Assert.Equal("document page without image", session.GetErrorMessage(request.errorCode));
        }

        [Fact]
        public void PersistentDataAndDiagnostics()
        {
            DocumentTable table = session.OpenDocumentTable(tableFile);
            Document document = table.GetDefaultDocument();
            document.SetNumValue("Input.amount", 1234);
            Channel channel = session.OpenChannel();
            // Uploading persistent data makes the table count show up as 1 in later requests'
            // output, and FreeAllPersistents brings it back to 0.
            channel.UploadPersistentData(table);
            Assert.Equal(1, channel.OpenRequest(document).GetNumValue("Output.persistentTables"));
            channel.FreeAllPersistents();
            Request request = channel.OpenRequest(document);
            Assert.Equal(0, request.GetNumValue("Output.persistentTables"));

            APIException status;
            // A successful call leaves the out status null.
            session.EventLog(true, out status);
            Assert.Null(status);
            session.EventLog(false);
            string dump = Path.Combine(dir, "dump.txt");
            // Dumps only values under the given prefix, one "path = value" line each, so just the
            // echoed amount appears.
            request.DumpAPI(dump, "Output.Input");
            Assert.Equal("Output.Input.amount = 1234\n", File.ReadAllText(dump));
        }
    }
}
