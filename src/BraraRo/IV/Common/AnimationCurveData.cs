/*
 * Holds copies of Unity animation curves. AnimationCurveData keeps an array of KeyframeData plus
 * the two wrap modes, and implicit operators convert it and KeyframeData to and from the Unity
 * types. Length follows the Keys array: the constructor, the Keys setter and the conversion from
 * AnimationCurve all set it. Only the time, value and in and out tangents of each key are carried
 * across.
 */
using UnityEngine;

namespace BraraRo.IV.Common
{
    public class AnimationCurveData
    {
        public AnimationCurveData()
        {

        }

        public AnimationCurveData(params KeyframeData[] keys)
        {
            // A null or empty argument leaves Keys null and Length 0.
            if (keys == null || keys.Length <= 0)
                return;

            this.Length = keys.Length;

            this.Keys = new KeyframeData[Length];
            // Copies the elements into a new array, so later changes to the caller's array don't
            // reach this object.
            for (int i = 0; i < this.Length; i++)
            {
                this.Keys[i] = keys[i];
            }
        }

        public int Length { get;private set; }

        private KeyframeData[] keys;

        public KeyframeData[] Keys {
            get { return keys; }
            set
            {
                keys = value;
                // Assigning null leaves Length as it was.
                if (value != null) { Length = keys.Length; }
            } }

        public WrapMode PreWrapMode { get; set; }
        public WrapMode PostWrapMode { get; set; }

        public static implicit operator AnimationCurve(AnimationCurveData v)
        {
            var curve = new AnimationCurve()
            {
                preWrapMode = v.PreWrapMode,
                postWrapMode = v.PostWrapMode,
            };
            if (v.Length < 0)
                return curve;

            // Each KeyframeData becomes a Keyframe through its implicit operator. When Keys was
            // never set, Length is 0 and no keys are added.
            for (int i = 0; i < v.Length; i++)
            {
                curve.AddKey(v.Keys[i]);
            }
            return curve;
        }

        public static implicit operator AnimationCurveData(AnimationCurve v)
        {
            var data = new AnimationCurveData()
            {
                PreWrapMode = v.preWrapMode,
                PostWrapMode = v.postWrapMode,
            };
            if (v.length < 0)
                return data;

            data.Length = v.length;
            // Assigning Keys sets Length again from the new array, and the loop then fills it.
            data.Keys = new KeyframeData[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                data.Keys[i] = v.keys[i];
            }

            return data;
        }
    }

    /// <summary>
    /// 改写为轻量级struct
    /// </summary>
    public struct KeyframeData
    {
        public KeyframeData(float time, float value)
        {
            this.Time = time;
            this.Value = value;
            InTangent = 0;
            OutTangent = 0;
        }

        public KeyframeData(float time, float value, float inTangent, float outTangent)
        {
            this.Time = time;
            this.Value = value;
            InTangent = inTangent;
            OutTangent = outTangent;
        }

        public KeyframeData(UnityEngine.Keyframe keyframe)
        {
            this.Time = keyframe.time;
            this.Value = keyframe.value;
            InTangent = keyframe.inTangent;
            OutTangent = keyframe.outTangent;
        }

        public float Time { get; set; }

        public float Value { get; set; }

        public float InTangent { get; set; }

        public float OutTangent { get; set; }

        public static implicit operator Keyframe(KeyframeData v)
        {
            return new Keyframe(v.Time, v.Value, v.InTangent, v.OutTangent);
        }
        public static implicit operator KeyframeData(Keyframe v)
        {
            return new KeyframeData(v.time, v.value, v.inTangent, v.outTangent);
        }
    }
}
