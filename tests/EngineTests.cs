/*
 * Checks the client's engine calls against a stub native library. Engine events come back through
 * one static callback into a shared list, and the stub's last received event is read back through
 * an extra export. Each test first clears the list and calls VidyoClientInitialize again, so no
 * test sees another's events.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ServiceAccess;
using Tools;
using Xunit;
using static ServiceAccess.Vidyo32;

// ClientMethods and the engine structs against stubs/VidyoClient (built into the test folder).
public class EngineTests
{
    [DllImport(DllName)]
    static extern VidyoClientInEvent VidyoClientStubLastEvent(out VidyoClientInEventPreview preview, int size);

    /// <summary>
    /// Static because the callback that fills it is static.
    /// </summary>
    static readonly List<(VidyoClientOutEvent, uint)> received = new List<(VidyoClientOutEvent, uint)>();
    /// <summary>
    /// Keeping the delegate in a static field keeps it alive while native code holds it; isMuted is
    /// read only when the payload is at least four bytes, else 0 is recorded.
    /// </summary>
    static readonly VidyoClientOutEventCallback callback = (e, param, size, data) =>
        received.Add((e, size >= 4 ? MarshalConvert.PtrToInstance<VidyoClientOutEventMuted>(param).isMuted : 0));

    public EngineTests()
    {
        received.Clear();
        VidyoClientInitialize(callback, IntPtr.Zero, IntPtr.Zero);
    }

    [Fact]
    public void MuteMicrophoneIsAnsweredWithTheMutedState()
    {
        ClientMethods.MuteMicrophone(true);
        ClientMethods.MuteMicrophone(false);
        Assert.Equal(new[] { (VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_MUTED_AUDIO_IN, 1u),
            (VidyoClientOutEvent.VIDYO_CLIENT_OUT_EVENT_MUTED_AUDIO_IN, 0u) }, received);
    }

    [Fact]
    public void MuteDockCyclesThePreviewMode()
    {
        var sent = new List<VidyoClientPreviewMode>();
        for (int i = 0; i < 3; i++)
        {
            ClientMethods.MuteDock(null);
            // The stub reports the kind of the last in-event and copies its payload into preview,
            // so each step checks the mode just sent.
            Assert.Equal(VidyoClientInEvent.VIDYO_CLIENT_IN_EVENT_PREVIEW, VidyoClientStubLastEvent(out var preview, Marshal.SizeOf(typeof(VidyoClientInEventPreview))));
            sent.Add(preview.PreviewMode);
        }
        // Three presses from a fresh start go dock, none, then picture-in-picture.
        Assert.Equal(new[] { VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_DOCK, VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_NONE,
            VidyoClientPreviewMode.VIDYO_CLIENT_PREVIEW_MODE_PIP }, sent.ToArray());
    }

    [Fact]
    public void ConfigurationSetIsReturnedByGet()
    {
        // The cameras array is allocated to MAX_DEVICES before marshalling, and only slot 1 is
        // named.
        var config = new VidyoClientRequestConfiguration { numberCameras = 2, currentCamera = 1, enableAudioAGC = VidyoBool.VIDYO_TRUE,
            cameras = new MAX_URI_LENAsString[MAX_DEVICES] };
        config.cameras[1].text = "Front Camera";
        IntPtr set = MarshalConvert.InstanceToPtr(config, out int size);
        Assert.Equal(0u, VidyoClientSendRequest(VidyoClientRequest.VIDYO_CLIENT_REQUEST_SET_CONFIGURATION, set, size));

        IntPtr get = MarshalConvert.InstanceToPtr(new VidyoClientRequestConfiguration(), out size);
        // The get request reuses an empty struct buffer, which the engine fills in place before it
        // is read back.
        Assert.Equal(0u, VidyoClientSendRequest(VidyoClientRequest.REQUEST_CONFIGURATION, get, size));
        var read = MarshalConvert.PtrToInstance<VidyoClientRequestConfiguration>(get);
        // Slot 0 was left unnamed, so it reads back as an empty string.
        Assert.Equal(new[] { "", "Front Camera" }, read.GetCameras());
        Assert.Equal((1u, VidyoBool.VIDYO_TRUE), (read.currentCamera, read.enableAudioAGC));
        Marshal.FreeCoTaskMem(set);
        Marshal.FreeCoTaskMem(get);
    }
}
