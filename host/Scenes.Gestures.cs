// Gestures and log-viewer part of the host: touch commands feeding the Lean Touch stand-in, a slider
// command, the log viewer's controller prefab, and "planets", a sub-app scene with the gesture helpers
// and the planet info page (kownladgeController).
using System.Globalization;
using Lean;
using ObdaZa;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public static readonly string[] Planets = { "earth", "mars", "mercury", "neptune", "uranus", "junpiter", "venus", "saturn" };

        static partial void RegisterGestures()
        {
            // Touches; the "ui" variants lie over the UI.
            foreach (var over in new[] { false, true })
            {
                bool ui = over;
                string p = ui ? "ui" : "";
                AppHost.Commands[p + "tap"] = (w, o) => LeanTouch.SimulateTap(new Vector2(F(w, 1), F(w, 2)), ui);
                AppHost.Commands[p + "drag"] = (w, o) => LeanTouch.SimulateDrag(new Vector2(F(w, 1), F(w, 2)), 1, ui);
                AppHost.Commands[p + "drag2"] = (w, o) => LeanTouch.SimulateDrag(new Vector2(F(w, 1), F(w, 2)), 2, ui);
                // pinch <scale> [<twist degrees>]: two fingers spread and turned in one frame.
                AppHost.Commands[p + "pinch"] = (w, o) => { LeanTouch.SimulatePinch(F(w, 1), ui); if (w.Length > 2) LeanTouch.SimulateTwist(F(w, 2), ui); };
                AppHost.Commands[p + "twist"] = (w, o) => LeanTouch.SimulateTwist(F(w, 1), ui);
            }
            AppHost.Commands["slide"] = (w, o) => AppHost.Find(w[1]).GetComponent<Slider>().value = F(w, 2);

            // The log viewer: Reporter and its receiver stay off until ReportErrorCtrl switches them on.
            Controllers.Add(typeof(ReportErrorCtrl));
            ControllerPrefabs[typeof(ReportErrorCtrl)] = () =>
            {
                var go = new GameObject(nameof(ReportErrorCtrl));
                go.AddComponent<Reporter>().enabled = false;
                go.AddComponent<ReporterMessageReceiver>().enabled = false;
                go.AddComponent<ReporterGUI>();
                go.AddComponent<ReportErrorCtrl>();
                return go;
            };

            SceneManager.RegisterScene("planets", scene => PlanetsScene());
        }

        static float F(string[] w, int i) => float.Parse(w[i], CultureInfo.InvariantCulture);

        static void PlanetsScene()
        {
            var cam = new GameObject("Main Camera").AddComponent<Camera>();
            cam.fieldOfView = 60;
            var model = new GameObject("model");
            var x = Child(model, "x");
            var y = Child(x, "y");
            var zoom = model.AddComponent<DragZoomVR>();
            zoom.camera = cam; zoom.MinFov = 20; zoom.X = x.transform; zoom.Y = y.transform;
            var rotate = model.AddComponent<DragRotate>();
            rotate.x = x.transform; rotate.y = y.transform; rotate.cx = cam; rotate.cy = cam;
            new GameObject("projection").AddComponent<ProjectionRotatieScale>().camera = cam;

            var page = new GameObject("kownladge");
            var info = page.AddComponent<kownladgeController>();
            var fg = Child(page, "foreground");
            foreach (var name in Planets) Child(fg, name + "sprite");
            Child(fg, "intruductionlabel").AddComponent<Text>();
            Child(page, "star");
            for (int i = 1; i <= 5; i++) Child(page, "QButton" + i).AddComponent<Button>();
            // Tapping the earth model opens its info page (the scene's persistent onTap call).
            Child(y, "earth").AddComponent<TapEvents>().onTap.AddListener(() => info.openStarIntruduction("earth"));
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }
    }
}
