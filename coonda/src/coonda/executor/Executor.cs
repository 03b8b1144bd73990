using System;
using System.Collections;
using System.Web;

using coonda.conf;
using soltelio;
using coonda.modules;
using soltelio.abstracts;

namespace coonda.executor
{
	/// <summary>
	/// Trida executoru zpracovani streamu 
	/// </summary>
	internal class Executor 
	{
		#region Member
		
		private PageModel pagemodel;
		private Merger merger;
		private HttpContext context;
		private Hashtable sharedMemory;

		#endregion
		
		#region Constructor
		/// <summary>
		/// Konstruktor pro Executor
		/// </summary>
		/// <param name="context">HTTP kontext pozadavku</param>
		/// <param name="pagemodel">Model stranky</param>
		/// <param name="authorization">Autorizace uzivatele</param>
		public Executor(HttpContext context, PageModel pagemodel,Authorization authorization)
		{								
			// create interchange memory (generator put there contents which will be xslted in other modules)
			sharedMemory = new Hashtable();			
			
			// and generators place custom header tags here
			sharedMemory.Add("customHeaderTags", new Hashtable());
			
			// and generators place custom body onlod events here
			sharedMemory.Add("customBodyLoadEvents", new Hashtable());
			
			this.pagemodel = pagemodel;

			// The merger shares the same sharedMemory, so header tags and load events written by
			// modules are there when it renders.
			this.merger = new Merger(context,pagemodel,sharedMemory);

			this.context = context;
			// An exception from a module stops the remaining pipes, but the page is still rendered
			// with the streams received so far.
			try
			{			
				// foreach pipemodel initialize config and create pipes with instances of modules
				foreach (PipeModel pm in pagemodel.Pipes)
				{
					if (!pm.IsPublic)
					{
						// if pipe is not public (all users allow aceess to this pipe) check if pipe is allowed to show
						if (!authorization.pipeAllowed(pm.Name))
						{
							// if not allowed, move to next pipe
							continue;
						}
					}


					// first, initialize all modules injected into pipe

					AbstractGenerator	gen = null;
					AbstractTransformer tran = null;
					AbstractSerializer	ser = null;
					// Consumers are linked front to back before processing starts, because
					// startProcessingData pushes data through the whole chain.
					gen = setGenerator(pm);
					// A pipe whose generator fails to load is skipped, and the other pipes still
					// run.
					if (gen == null) continue;
					// With fewer than three modules no transformer exists and null comes back, so
					// the generator feeds the serializer directly.
					tran = setAllTransformers(gen,pm);
					// The pipe name is handed to the merger as the stream key, so pipe names
					// within one page must be unique.
					ser = setSerializer(gen,tran,pm);

					// than set target Merger which put datastreams into one output stream, set names for target o current pipe for which are setting serializer now
					ser.setConsumer(merger,pm.Name);


					// and then start processing (we did't need to set stream to transformers, because we set up to AbstractModule.consumer property of generator,
					//which set up to AbstractModule.context of transformer and so on...)
					gen.startProcessingData();
				}
			}
			catch(Exception ex)
			{
				CoondaLoger.addEntry( "Executor\r\n" +
										"Unhandled module exception:\r\n" +
										ex.Message + "\r\n\r\n" + ex.StackTrace, System.Diagnostics.EventLogEntryType.Error);
			}

			// This runs after the try block, so the layout is written even when a pipe failed.
			merger.StackStream();
		}
		#endregion

		#region private
		/// <summary>
		/// Nastavi pipe. Vytvori vsechny potrebne moduly a to jejich nastaveni
		/// a naslednem zpracovani.
		/// </summary>
		/// <returns></returns>
		private AbstractGenerator setGenerator(PipeModel pipemodel)
		{
			// Returns null on any failure, including a pipe with no modules; the caller then skips
			// the pipe.
			try
			{
				// inicialize generator objekt (first module in list of module for this pipe)
				return (AbstractGenerator)CoondaModuleFactory.getModule(pipemodel.Modules[0], this.context, this.sharedMemory);
				
			}
			catch(Exception ex)
			{
				CoondaLoger.addEntry( "Error by setting generator", System.Diagnostics.EventLogEntryType.Error);
				CoondaLoger.addEntry( ex.Message, System.Diagnostics.EventLogEntryType.Error);	
				return null;
			}
		}
		/// <summary>
		/// Links the last transformer, or the generator when there is none, to the serializer, and
		/// returns null on failure.
		/// </summary>
		private AbstractSerializer setSerializer(AbstractGenerator gen, AbstractTransformer tran, PipeModel pipemodel)
		{
			AbstractSerializer ser = null;
			try
			{					
				//get serializer objekt (its last module in list of module for current pipe)
				ser = (AbstractSerializer)CoondaModuleFactory.getModule(pipemodel.Modules[pipemodel.Modules.Count-1], context, sharedMemory);

				
				// it's producing html so set consumer(context) to xmlStream to......context:)
				if(!(null == tran))				
					tran.setConsumer(ser);
				else
					gen.setConsumer(ser);
			}
			catch(Exception ex)
			{
				CoondaLoger.addEntry( "Error by setting serializer", System.Diagnostics.EventLogEntryType.Error);
				CoondaLoger.addEntry( ex.Message, System.Diagnostics.EventLogEntryType.Error);				
				return null;
			}

			return ser;
		}

		/// <summary>
		/// Chains the modules between the first and last as transformers, each feeding the next,
		/// and returns the last one, or null when there are none or an exception occurs.
		/// </summary>
		private AbstractTransformer setAllTransformers(AbstractGenerator gen, PipeModel pipemodel)
		{
			try
			{
				AbstractTransformer t = null;
				AbstractTransformer oldtran = null;

				// projde vsechny transformery a ktere nejsou generator nebo serializer, inicializuje
				for (int i = 1; i < pipemodel.Modules.Count-1; i++)
				{
					oldtran = t;

					t = (AbstractTransformer)CoondaModuleFactory.getModule(pipemodel.Modules[i], context, sharedMemory);
					
					// Index 1 is the first transformer and is fed by the generator; each later one
					// is fed by the previous transformer.
					if(i==1) gen.setConsumer(t); // pokud se jedna o prvni transformer jen nastavi doplni jeho consumera
					else oldtran.setConsumer(t); // jinak jej nastavi poslednimu
				}
				return t;
			}
			catch(Exception ex)
			{
				CoondaLoger.addEntry( "Error by setting transformers", System.Diagnostics.EventLogEntryType.Error);
				CoondaLoger.addEntry( ex.Message, System.Diagnostics.EventLogEntryType.Error);				

				return null;
			}
			
			
		}

		/// <summary>
		/// Metoda se pokusi nacist a nastavit iniciachni nastaveni pro jednotlive streamy ze
		/// sekce pipe.
		/// </summary>
		private void loadPipeConfiguration()
		{
		}

		private void startPipes()
		{
		}

		#endregion
		
		#region ASP
			/// <summary>
			/// Metoda pro ziskani promene z pole argumentu GET
			/// </summary>
			/// <param name="s">Nazev promene</param>
			/// <returns>Hodnota promene</returns>
			public string GET(string s)
			{
				return null;
			}
			/// <summary>
			/// Metoda pro ziskani promene z pole argumentu POST
			/// </summary>
			/// <param name="s">Nazev promene</param>
			/// <returns>Hodnota promene</returns>
			public string POST(string s)
			{
				return null;
			}
			/// <summary>
			/// Metoda pro ziskani promene z pole argumentu FILES
			/// </summary>
			/// <param name="s">Nazev promene</param>
			/// <returns>Hodnota promene</returns>
			public string FILES(string s)
			{
				return null;
			}
			/// <summary>
			/// Metoda pro ziskani promene z pole argumentu SERVER
			/// </summary>
			/// <param name="s">Nazev promene</param>
			/// <returns>Hodnota promene</returns>
			public string SERVER(string s)
			{
				return null;
			}
		#endregion
		
	}
}
