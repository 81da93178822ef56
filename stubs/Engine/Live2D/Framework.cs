// Stand-in for the Live2D Cubism 2 framework (namespace live2d.framework): the target point eases toward where it is set, the eyes
// blink on simulated time, expressions (.exp.json) apply their parameters; physics is loaded but moves nothing.
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace live2d.framework
{
    public class L2DTargetPoint
    {
        // Largest move per update, in the -1..1 range.
        const float MaxStep = 0.1f;
        float _targetX, _targetY, _x, _y;

        public void Set(float x, float y)
        {
            _targetX = x;
            _targetY = y;
        }

        /// <summary>
        /// Moves a fixed step on each call, whatever time has passed since the last one, unlike the
        /// framework's target point, which accelerates and slows over elapsed time.
        /// </summary>
        public void update()
        {
            _x = Mathf.MoveTowards(_x, _targetX, MaxStep);
            _y = Mathf.MoveTowards(_y, _targetY, MaxStep);
        }

        public float getX() { return _x; }

        public float getY() { return _y; }
    }

    public class L2DEyeBlink
    {
        // Seconds between blinks, and the length of one blink.
        const float Interval = 4f;
        const float BlinkTime = 0.15f;
        readonly string _left = "PARAM_EYE_L_OPEN";
        readonly string _right = "PARAM_EYE_R_OPEN";

        /// <summary>
        /// Blinks on a fixed cycle in this stub, while the framework's blink waits a random
        /// interval between blinks.
        /// </summary>
        public void updateParam(ALive2DModel model)
        {
            float t = Time.time % Interval;
            // Closes and reopens over the blink: 1 -> 0 -> 1.
            float open = t < BlinkTime ? Mathf.Abs(1f - 2f * t / BlinkTime) : 1f;
            model.setParamFloat(_left, open);
            model.setParamFloat(_right, open);
        }
    }

    public class L2DPhysics
    {
        readonly byte[] _json;

        public L2DPhysics() { }

        L2DPhysics(byte[] json) { _json = json; }

        public static L2DPhysics load(byte[] json) { return new L2DPhysics(json); }

        // Would swing hair and clothes from the parameters; nothing moves here.
        public void updateParam(ALive2DModel model) { }
    }

    public class L2DExpressionMotion : AMotion
    {
        class Param
        {
            public string id;
            public float value;
            public string calc;
        }

        readonly List<Param> _params = new List<Param>();

        // Reads {"fade_in":ms,"fade_out":ms,"params":[{"id":..,"val":..,"calc":"add"|"mult"|"set"}]}.
        public static L2DExpressionMotion loadJson(byte[] bytes)
        {
            var motion = new L2DExpressionMotion();
            using (var doc = JsonDocument.Parse(bytes ?? Encoding.UTF8.GetBytes("{}")))
            {
                var root = doc.RootElement;
                JsonElement e;
                if (root.TryGetProperty("fade_in", out e) && e.ValueKind == JsonValueKind.Number) motion.fadeInMsec = (int)e.GetDouble();
                if (root.TryGetProperty("fade_out", out e) && e.ValueKind == JsonValueKind.Number) motion.fadeOutMsec = (int)e.GetDouble();
                if (root.TryGetProperty("params", out e) && e.ValueKind == JsonValueKind.Array)
                {
                    foreach (var p in e.EnumerateArray())
                    {
                        JsonElement id, val, calc;
                        if (!p.TryGetProperty("id", out id) || !p.TryGetProperty("val", out val)) continue;
                        motion._params.Add(new Param
                        {
                            id = id.GetString(),
                            value = (float)val.GetDouble(),
                            calc = p.TryGetProperty("calc", out calc) ? calc.GetString() : "add",
                        });
                    }
                }
            }
            return motion;
        }

        // An expression holds until another one replaces it.
        public override int getDurationMSec() { return -1; }

        internal override void apply(ALive2DModel model, float timeMsec, float weight)
        {
            foreach (var p in _params)
            {
                switch (p.calc)
                {
                    case "set":
                        model.setParamFloat(p.id, p.value, weight);
                        break;
                    case "mult":
                        model.multParamFloat(p.id, 1f + (p.value - 1f) * weight);
                        break;
                    default:
                        model.addToParamFloat(p.id, p.value * weight);
                        break;
                }
            }
        }
    }
}
