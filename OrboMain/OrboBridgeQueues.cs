using System;
using System.Collections;
using System.Xml;
namespace OrboMain{
	/// <summary>
	/// Summary description for OrboBridgeQueues.
	/// </summary>
	internal class OrboBridgeQueues
	{
		private VelsaZa Parent;
		private Queue IncomingQue=new Queue();
		private Queue OutgoingQue=new Queue();
		private Hashtable OutgoingHashQue=new Hashtable();
		private Object outQueSync=new Object();
		private Object inQueSync=new Object();
		//Constructor
		public OrboBridgeQueues(VelsaZa parent)
		{
			Parent=parent;
		}
		
		public bool HasResults()
		{
			// Read without the lock, so the answer can be stale by the time the caller acts on it.
			return OutgoingHashQue.Count > 0;
		}

		public bool HasResult(String docID)
		{
			return OutgoingHashQue.Contains(docID);
		}
		public bool HasRequests()
		{
			return IncomingQue.Count > 0;
		}

		public int IncomingCount()
		{
			return IncomingQue.Count;
		}

		//Queues
		public void PutResult(String docID,XmlDocument XMLOutput,bool isSync)
		{
			lock(outQueSync)
			{
				try
				{
						//Put the Result into the Queue
					OutgoingHashQue.Add(docID,XMLOutput);
					if(!isSync)
					{
						OutgoingQue.Enqueue(docID);
					}
				}
				catch(Exception ex)
				{
					Parent.PrintThis(0,-1,"Error in PutResult: "+ex.Message+" "+ex.StackTrace);
				}
			}
		}

		public String GetResult(String docID)
		{
			String resultXML=null;
			XmlDocument output;
			lock(outQueSync)
			{
				try
				{
					if(docID==null)
					{
						// A null docID takes the oldest ID from the FIFO; results stored with
						// isSync true never enter it, so they can only be fetched by their
						// own ID.
						docID=(String)OutgoingQue.Dequeue();
					}
					else if(OutgoingQue.Contains(docID))
					{
						// A result fetched by its own ID leaves the FIFO too, so that a later
						// null fetch does not dequeue its stale ID.
						Queue rest=new Queue();
						foreach(String id in OutgoingQue)
						{
							if(id!=docID) rest.Enqueue(id);
						}
						OutgoingQue=rest;
					}
					
					output=(XmlDocument)OutgoingHashQue[docID];
					// The declaration is prepended by hand because OuterXml of the stored document
					// is used as is.
					resultXML="<?xml version=\"1.0\" encoding=\"UTF-8\" ?>"+output.OuterXml;
					// The entry is removed only after the string is built, so a failed lookup
					// leaves the result in place and returns null.
					OutgoingHashQue.Remove(docID);
				}
				catch(Exception ex)
				{
					Parent.PrintThis(0,-1,"Couldn't get Results for DocID:"+docID+" error: "+ex.Message);
				}
			}
			return resultXML;
		}


		public void FlushResults()
		{
			lock(outQueSync)
			{
				OutgoingHashQue.Clear();
				OutgoingQue.Clear();
			}
		}
		
		public void PutRequest(ArrayList RecognizeRequest)
		{
			lock(inQueSync)
			{
				try
				{
					IncomingQue.Enqueue(RecognizeRequest);
				}
				catch(Exception ex)
				{
					Parent.PrintThis(0,-1,"Couldn't put Request into incoming queue. error: "+ex.Message);
				}
			}
		}

		public ArrayList GetRequest()
		{
			ArrayList req=null;
			lock(inQueSync)
			{
				try
				{
					// Dequeue on an empty queue throws; that is caught and logged, and null is
					// returned.
					req=(ArrayList)IncomingQue.Dequeue();
				}
				catch(Exception ex)
				{
					Parent.PrintThis(0,-1,"Couldn't get Request from incoming queue. error: "+ex.Message);
				}
			}
			return req;
		}

		public void FlushRequests()
		{
			lock(inQueSync)
			{
				IncomingQue.Clear();
			}
		}
	}
}
