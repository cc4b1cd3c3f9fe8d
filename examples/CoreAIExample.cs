using System;
using BrivoMex.CoreAI.OOAPI;

namespace Examples
{
    /// <summary>
    /// coreai PARAMDIR TABLE IMAGE: opens a session on the engine's parameter folder, a channel and
    /// the default document of the document table, loads the image as the document's page, runs a
    /// request and prints its result values.
    /// </summary>
    public static class CoreAIExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: coreai <paramDir> <document table> <image>");
                return 2;
            }
            var session = new Session(args[0]);
            Console.WriteLine("Engine " + session.GetEngineVersionString() + ", API " + session.GetAPIVersionString());
            Channel channel = session.OpenChannel(null, 0, ResultMode.SpecificTimeout);
            DocumentTable table = session.OpenDocumentTable(args[1]);
            Document document = table.GetDefaultDocument();
            document.SetPageIFromFile(args[2]);
            Request request = channel.OpenRequest(document);
            Console.WriteLine("State:    " + request.GetResult(WaitTime.GetResultDefault));
            Console.WriteLine("Document: " + request.GetStringValue("Output.document"));
            uint pages = request.GetItemCount("Output.pages");
            for (uint i = 0; i < pages; i++)
            {
                string page = "Output.pages[" + i + "].";
                Console.WriteLine("Page " + i + ":   " + request.GetStringValue(page + "format") + " "
                    + request.GetNumValue(page + "width") + " x " + request.GetNumValue(page + "height") + " pixels, "
                    + request.GetNumValue(page + "size") + " bytes, checksum " + request.GetNumValue(page + "checksum"));
            }
            Console.WriteLine("Status:   " + request.errorCode + " " + request.errorContext);
            request.Close();
            document.Close();
            table.Close();
            channel.Close();
            session.Close();
            return 0;
        }
    }
}
