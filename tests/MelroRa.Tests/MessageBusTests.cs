/*
 * Registers a recording controller on the static MessageBus. It checks that Dispatch passes layer,
 * verb and data to that controller and returns its answer. It also checks that BeginDispatch makes
 * the same call asynchronously, signals its wait handle and keeps the caller's state object.
 */
using System;
using System.Threading;
using Xunit;

public class MessageBusTests
{
    private sealed class RecordingController : ClientFormBase
    {
        public UiLayer LastLayer;
        public object LastData;

        /// <summary>
        /// Returns twice the verb, so 21 gives 42 and 5 gives 10.
        /// </summary>
        public override object Dispatch(UiLayer layer, int calledVerb, object sender, object data)
        {
            LastLayer = layer;
            LastData = data;
            return calledVerb * 2;
        }
    }

    [Fact]
    public void DispatchReachesTheRegisteredControllerAndBeginDispatchCompletesWithItsResult()
    {
        RecordingController controller = new RecordingController();
        MessageBus.Register(controller);
        try
        {
            Assert.Equal(42, MessageBus.Dispatch(UiLayer.ConfigChange, 21, null, "x"));
            Assert.Equal(UiLayer.ConfigChange, controller.LastLayer);

            AsyncCallResult callbackResult = null;
            AsyncCallResult result = MessageBus.BeginDispatch(r => callbackResult = (AsyncCallResult)r, "state", UiLayer.GetData, 5, null, "y");
            Assert.True(result.AsyncWaitHandle.WaitOne(5000));
            Assert.Equal(10, result.GetResult());
            Assert.Equal("state", result.AsyncState);
            Assert.Equal("y", controller.LastData);
        }
        finally
        {
            // The bus holds one static registration, so clearing it keeps later tests from
            // reaching this controller.
            MessageBus.Register(null);
        }
    }
}
