// The start: does the engine's part for the game. It builds the scene and runs the frame loop
// (console lines: pause, resume, quit). Argument: the stand-in servers' HTTP address.
using DS.Product;
using UnityEngine;

public static class Program {
    public static void Main(string[] args) {
        UseServer(args.Length > 0 ? args[0] : "http://127.0.0.1:8080/");
        BuildScene();
        PlayerLoop.Run();
    }

    /// <summary>Points the pack, voice and sign-in addresses at the server.</summary>
    public static void UseServer(string url) {
        url = url.TrimEnd('/') + "/";
        GameApplication.PackUrl = url;
        Voice.VoiceUpload = url + "voice/upload";
        Voice.VoiceDownload = url + "voice/";
        WXData.ApiUrl = url.TrimEnd('/');
    }

    /// <summary>The scene: the SDK callback object, then the app with its audio sources, platform and version check.</summary>
    public static GameApplication BuildScene() {
        new GameObject("SDKCallBack").AddComponent<SDKCallBack>();
        GameObject main = new GameObject("GameApplication");
        main.SetActive(false);
        GameApplication app = main.AddComponent<GameApplication>();
        app.musicSource = main.AddComponent<AudioSource>();
        app.voiceSource = main.AddComponent<AudioSource>();
        main.AddComponent<PlatformAndroid>();
        main.AddComponent<VerCheck>();
        main.SetActive(true);
        return app;
    }
}
