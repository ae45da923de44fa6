using System;
using System.Collections.Generic;
using FenraNo.Base;
using Xunit;

namespace FenraNo.Tests
{
    public class CommandQueueTests
    {
        [Fact]
        public void CommandsEnqueuedInsideAHandlerRunAfterItReturns()
        {
            var queue = new LanreLixCommandQueue<int>();
            var log = new List<string>();
            queue.ProcessCommand += (s, e) =>
            {
                log.Add("start" + e.Data);
                if (e.Data == 1)
                    queue.Enqueue(2);
                log.Add("end" + e.Data);
            };
            queue.Enqueue(1);
            Assert.Equal(new[] { "start1", "end1", "start2", "end2" }, log);
        }
    }
}
