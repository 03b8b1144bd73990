using System;

using soltelio.abstracts;

namespace DummyModule
{
    public class DummyModule : AbstractGenerator
    {
        public void test()
        {
            Console.WriteLine("DummyModule online...");
        }

		/// <summary>
		/// Empty override: a request to process data does nothing here.
		/// </summary>
		public override void startProcessingData()
		{
		}
    }
}
