/*
 * Checks the promise type and the PromiseUtilities helpers without any engine loop. Every test
 * settles its promises by hand and asserts straight afterwards, so the callbacks have to run
 * inside Resolve, Fail, RequestCancel or the call that attaches them. The tests trace the order of
 * callbacks, values passed through typed chains, how rejection and thrown exceptions reach Catch,
 * and how Sequence and All follow their steps. They also show how a cancel request travels to the
 * promise doing the work, which then decides the outcome.
 */
using System;
using System.Collections.Generic;
using CYDAVIK.Mastery.Reading.Utilities;
using CYDAVIK.Promises.V1.Core;
using CYDAVIK.Promises.V1.Interfaces;
using Xunit;

namespace CYDAVIK.Tests
{
    public class PromiseTests
    {
        [Fact]
        public void CallbacksRunInChainOrderAndAtOnceWhenAlreadySettled()
        {
            var log = new List<string>();
            var first = new Promise<int>();
            var inner = new Promise();

            // The last Then hangs on the promise that Chain returns, so it has to wait until inner
            // settles, not just until first does.
            first.Then(value => log.Add("then " + value))
                .Chain(() => { log.Add("chain"); return inner; })
                .Then(() => log.Add("after inner"));

            Assert.Empty(log);
            first.Resolve(3);
            // Resolving first runs the Then callback and the Chain factory straight away, but
            // "after inner" is still missing because inner is pending.
            Assert.Equal(new[] { "then 3", "chain" }, log);
            inner.Resolve();
            Assert.Equal(new[] { "then 3", "chain", "after inner" }, log);

            // A promise that is already resolved runs a newly attached Then at once, which is why
            // "settled" lands at index 3 with no further call.
            Promise.Resolved().Then(() => log.Add("settled"));
            Assert.Equal("settled", log[3]);
        }

        [Fact]
        public void ValueIsPassedThroughTypedChain()
        {
            string result = null;
            // The value 4 goes into the Chain callback, which returns a resolved promise of "n4".
            // The following Then receives that string.
            Promise<int>.Resolved(4)
                .Chain(value => Promise<string>.Resolved("n" + value))
                .Then(text => result = text);
            Assert.Equal("n4", result);
        }

        [Fact]
        public void RejectionSkipsThenAndReachesCatch()
        {
            var ran = new List<string>();
            Exception caught = null;
            var failure = new InvalidOperationException("no");

            // Starting from a failed promise, neither the Then nor the Chain callback runs. Catch
            // receives the very same exception object, which is what Assert.Same checks.
            Promise.Failed(failure)
                .Then(() => ran.Add("then"))
                .Chain(() => { ran.Add("chain"); return Promise.Resolved(); })
                .Catch(exception => caught = exception);

            Assert.Empty(ran);
            Assert.Same(failure, caught);
        }

        [Fact]
        public void ExceptionThrownInCallbackRejectsChainedPromise()
        {
            var failure = new InvalidOperationException("thrown");
            // The exception thrown inside the callback does not escape this call. It turns the
            // promise that Then returns into a rejected one.
            var chained = Promise.Resolved().Then(() => throw failure);
            Exception caught = null;
            chained.Catch(exception => caught = exception);

            Assert.Equal(PromiseState.Rejected, chained.State);
            Assert.Same(failure, caught);
        }

        [Fact]
        public void SequenceStartsEachStepAfterThePreviousResolved()
        {
            var log = new List<string>();
            var step1 = new Promise();
            var step2 = new Promise();

            // Sequence calls the first factory straight away. Each later factory is called only
            // once the promise from the step before it has resolved.
            var sequence = PromiseUtilities.Sequence(
                () => { log.Add("1"); return step1; },
                () => { log.Add("2"); return step2; });

            Assert.Equal(new[] { "1" }, log);
            step1.Resolve();
            Assert.Equal(new[] { "1", "2" }, log);
            // The sequence stays pending until its last step has resolved.
            Assert.Equal(PromiseState.Pending, sequence.State);
            step2.Resolve();
            Assert.Equal(PromiseState.Resolved, sequence.State);
        }

        [Fact]
        public void AllResolvesWhenEveryPromiseHasAndFailsOnFirstFailure()
        {
            var a = new Promise();
            var b = new Promise();
            var all = PromiseUtilities.All(a, b);
            a.Resolve();
            Assert.Equal(PromiseState.Pending, all.State);
            b.Resolve();
            Assert.Equal(PromiseState.Resolved, all.State);

            var c = new Promise();
            // One failure is enough to reject All, even while the other promise is still pending.
            var failed = PromiseUtilities.All(c, new Promise());
            c.Fail(new Exception());
            Assert.Equal(PromiseState.Rejected, failed.State);
        }

        [Fact]
        public void CancelRequestReachesRunningStepWhichDecidesWhetherTheSequenceGoesOn()
        {
            var log = new List<string>();
            var step1 = new Promise();
            step1.CancelRequested += (sender, args) => log.Add("step1 cancel asked");

            IPromise sequence = PromiseUtilities.Sequence(
                () => step1,
                () => { log.Add("step2 started"); return Promise.Resolved(); });
            sequence.CancelRequested += (sender, args) => log.Add("sequence cancel asked");

            // The sequence raises its own CancelRequested first, then passes the request to the
            // step that is running. Step1 only logs it and resolves, so step2 still starts and the
            // sequence resolves: a cancel is only a request.
            sequence.RequestCancel();
            step1.Resolve();

            Assert.Equal(new[] { "sequence cancel asked", "step1 cancel asked", "step2 started" }, log);
            Assert.Equal(PromiseState.Resolved, sequence.State);

            var failing = new Promise();
            // This step answers the request by failing. The sequence is therefore rejected and its
            // second factory is never called.
            failing.CancelRequested += (sender, args) => failing.Fail(new Exception());
            var stopped = PromiseUtilities.Sequence(() => failing, () => { log.Add("not started"); return Promise.Resolved(); });
            stopped.RequestCancel();
            Assert.Equal(PromiseState.Rejected, stopped.State);
            Assert.DoesNotContain("not started", log);
        }

        [Fact]
        public void CancelRequestOnChainedPromiseReachesTheSource()
        {
            var source = new Promise<string>();
            var canceled = false;
            source.CancelRequested += (sender, args) => canceled = true;

            // The cancel is requested two promises further down the chain, after Then and Catch,
            // and still raises the event on the source.
            source.Then(text => { }).Catch(exception => { }).RequestCancel();

            Assert.True(canceled);
        }
    }
}
