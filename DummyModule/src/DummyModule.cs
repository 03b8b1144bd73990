/*
 * Generator module that hands its HTTP context, configuration and shared memory tables to the base
 * class and does no work in either overridden hook.
 */
using System;
using System.Collections;
using System.Web;

using soltelio.abstracts;

namespace DummyModule
{
    public class DummyModule : AbstractGenerator
    {
        public DummyModule(HttpContext Vars, Hashtable Config, Hashtable sharedMemory) : base(Vars, Config, sharedMemory)
        {
        }

        /// <summary>
        /// Writes a fixed line to the console; nothing in this class calls it.
        /// </summary>
        public void test()
        {
            Console.WriteLine("DummyModule online...");
        }

		public override void startProcessingData()
		{
		}

		/// <summary>
		/// The module produces nothing.
		/// </summary>
		protected override void insertDataToStream()
		{
		}
    }
}
