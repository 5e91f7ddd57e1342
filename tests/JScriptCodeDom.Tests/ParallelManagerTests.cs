/*
 * Checks that ParallelManager runs every queued action on Continue, runs actions queued from
 * inside an action, and passes an action's exception back to the caller.
 */
using System;
using System.Threading;
using Xunit;

namespace JScriptCodeDom.Tests
{
    public class ParallelManagerTests
    {
        [Fact]
        public void ContinueRunsEveryQueuedAction()
        {
            var manager = new ParallelManager(3);
            int done = 0;
            for (int i = 0; i < 20; i++)
                manager.AddItem<int>(n => Interlocked.Add(ref done, n), i);
            manager.Continue();
            Assert.Equal(190, done);
            // A second Continue with nothing queued leaves the total unchanged, so finished
            // actions are not run again.
            manager.Continue();
            Assert.Equal(190, done);
        }

        [Fact]
        public void ActionsQueuedInsideAnActionRunOnItsNextContinue()
        {
            var manager = new ParallelManager(2);
            int inner = 0;
            manager.AddItem(_ =>
            {
                manager.AddItem(__ => Interlocked.Increment(ref inner));
                manager.Continue();
            });
            manager.Continue();
            Assert.Equal(1, inner);
        }

        [Fact]
        public void ExceptionOfAnActionIsPassedOn()
        {
            var manager = new ParallelManager(3);
            manager.AddItem(_ => throw new InvalidOperationException("bad action"));
            manager.AddItem(_ => { });
            // The exception comes back as a plain Exception with the same message, wrapping the
            // original as InnerException.
            var e = Assert.Throws<Exception>(() => manager.Continue());
            Assert.Equal("bad action", e.Message);
            Assert.IsType<InvalidOperationException>(e.InnerException);
        }
    }
}
