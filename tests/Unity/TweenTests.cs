using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests.Unity
{
    public class TweenTests
    {
        public TweenTests() { PlayerLoop.Reset(); }

        // Sets a serialized field as Unity's scene loader would, before Awake.
        static void Set(object target, string field, object value)
        {
            for (System.Type t = target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null) { f.SetValue(target, value); return; }
            }
        }

        static T Build<T>(Vector3 localPosition, params object[] fields) where T : TweenBase
        {
            GameObject go = new GameObject("Tweened");
            go.SetActive(false);
            go.transform.localPosition = localPosition;
            T tween = go.AddComponent<T>();
            Set(tween, "m_type", TweenBase.TweenType.Once);
            Set(tween, "m_shape", TweenBase.TweenShape.Linear);
            for (int i = 0; i < fields.Length; i += 2) Set(tween, (string)fields[i], fields[i + 1]);
            go.SetActive(true);
            return tween;
        }

        [Fact]
        public void PositionTweenMovesItsObjectByTheOffsetOverTheDuration()
        {
            PositionTween tween = Build<PositionTween>(new Vector3(1f, 0f, 0f), "m_offset", new Vector3(0f, 2f, 0f));

            // The first Update only starts the clock, so frame n shows n-2 frames of 1/30 s.
            PlayerLoop.Run(9);
            Assert.Equal(2f * (7f / 15f), tween.transform.localPosition.y, 4);

            PlayerLoop.Run(11);
            Assert.Equal(1f, tween.transform.localPosition.x, 4);
            Assert.Equal(2f, tween.transform.localPosition.y, 4);
        }

        [Fact]
        public void ScaleTweenGrowsItsObjectToTheTargetScale()
        {
            ScaleTween tween = Build<ScaleTween>(Vector3.zero, "m_scale", new Vector3(3f, 3f, 3f));

            PlayerLoop.Run(9);
            Assert.Equal(1f + 2f * (7f / 15f), tween.transform.localScale.x, 4);

            PlayerLoop.Run(11);
            Assert.Equal(3f, tween.transform.localScale.z, 4);
        }

        [Fact]
        public void PingPongTweenBouncesBackAfterTheDuration()
        {
            PlayerLoop.FrameTime = 0.25f;
            TweenBase tween = new GameObject("Tween").AddComponent<TweenBase>();

            Assert.Equal(0f, tween.TweenValue);
            PlayerLoop.Run(3);
            _ = tween.TweenValue; // a read answers for the clock as it stood before that read

            // 0.75 s into a 0.5 s ping-pong is back at 0.25 s: halfway, and SmoothStep keeps 0.5.
            Assert.Equal(0.5f, tween.TweenValue, 4);
        }
    }
}
