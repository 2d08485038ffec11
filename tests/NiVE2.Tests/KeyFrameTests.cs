/*
 * Builds property managers from time and angle pairs and checks the value each gives at a time.
 * The cases are: the default without keys, holding outside the keyed range, and linear, step, none
 * and Catmull-Rom interpolation. It also covers per-component vertex interpolation, key ordering
 * and replacement, and pasting between properties.
 */
using NiVE2.Core;
using NiVE2.Drawing;
using NiVE2.Plugin.Interface;
using NiVE2.Plugin.Property;
using NiVE2.Plugin.Utils;
using Xunit;

namespace NiVE2.Tests
{
    public class KeyFrameTests
    {
        private static PropertyManager Manager(PropertyInterpolationType type, params float[] timeAndAngle)
        {
            // The default angle is -1, and it is seen only when there are no key frames.
            var manager = new PropertyManager(new RadianProperty("Z回転", -1));
            // The values come in pairs of time then angle, so the array length must be even.
            for (int i = 0; i < timeAndAngle.Length; i += 2)
                manager.Add(new KeyFrame(timeAndAngle[i], new RadianProperty("Z回転", timeAndAngle[i + 1]), type));
            return manager;
        }

        private static float Angle(IPropertyManager manager, double time)
        {
            return ((RadianProperty)manager.GetProperty(time)).Angle;
        }

        [Fact]
        public void WithoutKeyFramesTheDefaultIsGivenAsACopy()
        {
            var manager = Manager(PropertyInterpolationType.Linear);

            var value = (RadianProperty)manager.GetProperty(3);
            // Changing the returned value must not change the manager, so the next query still
            // gives -1.
            value.Angle = 45;

            Assert.Equal(-1f, Angle(manager, 3));
            Assert.Equal(new RadianProperty("Z回転", -1), manager.DefaultProperty);
        }

        [Fact]
        public void BeforeTheFirstAndAfterTheLastKeyFrameTheValueIsHeld()
        {
            var manager = Manager(PropertyInterpolationType.Linear, 1, 10, 2, 20);

            Assert.Equal(10f, Angle(manager, 0));
            Assert.Equal(20f, Angle(manager, 5));
        }

        [Fact]
        public void LinearInterpolatesBetweenKeyFrames()
        {
            var manager = Manager(PropertyInterpolationType.Linear, 0, 10, 2, 20);

            // At 0.5 s, a quarter of the way from 0 to 2, the value is 10 + 0.25 × 10 = 12.5; at
            // the key itself it is exactly 20.
            Assert.Equal(12.5f, Angle(manager, 0.5));
            Assert.Equal(20f, Angle(manager, 2));
        }

        [Fact]
        public void StepAndNoneHoldTheValueUntilTheNextKeyFrame()
        {
            // At 1.9 s, just before the next key, both types still give the first key's 10.
            Assert.Equal(10f, Angle(Manager(PropertyInterpolationType.Step, 0, 10, 2, 20), 1.9));
            Assert.Equal(10f, Angle(Manager(PropertyInterpolationType.None, 0, 10, 2, 20), 1.9));
        }

        [Fact]
        public void UserDefinedFollowsACatmullRomCurveThroughTheNeighbours()
        {
            // 0, 10, 20, 0 の 10 と 20 の中間: 0.5 * (20 + 20 / 2 + 30 / 4 - 30 / 8) = 16.875 (直線なら 15)
            var manager = Manager(PropertyInterpolationType.UserDefined, 0, 0, 1, 10, 2, 20, 3, 0);
            Assert.Equal(16.875f, Angle(manager, 1.5));

            // 最初の区間は前の値の代わりに自分を使う (0, 0, 10, 20): 0.5 * (10 / 2 + 20 / 4 - 10 / 8) = 4.375
            Assert.Equal(4.375f, Angle(manager, 0.5));

            // 一直線に並んだ値では直線と同じ
            Assert.Equal(15f, Angle(Manager(PropertyInterpolationType.UserDefined, 0, 0, 1, 10, 2, 20, 3, 30), 1.5));
        }

        [Fact]
        public void VertexPropertiesInterpolateEachComponent()
        {
            var manager = new PropertyManager(new VertexProperty("位置", new Vertex(0, 0, 0)));
            manager.Add(new KeyFrame(0, new VertexProperty("位置", new Vertex(0, 100, -4)), PropertyInterpolationType.Linear));
            manager.Add(new KeyFrame(4, new VertexProperty("位置", new Vertex(40, 0, 4)), PropertyInterpolationType.Linear));

            // At time 1, a quarter of the way: x going 0→40 gives 10, y going 100→0 gives 75, and
            // z going -4→4 gives -2.
            Assert.Equal(new VertexProperty("位置", new Vertex(10, 75, -2)), manager.GetProperty(1));
        }

        [Fact]
        public void KeyFramesStaySortedAndOnePerTime()
        {
            // Keys added out of order (2, 0, 1) come back sorted. Adding at time 1 again replaces
            // that key rather than adding a fourth, so its type becomes Step.
            var manager = Manager(PropertyInterpolationType.Linear, 2, 20, 0, 0, 1, 10);
            manager.Add(new KeyFrame(1, new RadianProperty("Z回転", 11), PropertyInterpolationType.Step));

            Assert.Equal(new double[] { 0, 1, 2 }, System.Array.ConvertAll(manager.GetKeyFrames(), x => x.Time));
            Assert.Equal(1, manager.IndexOf(1));
            // IndexOf needs an exact key time; 1.5 has no key and gives -1.
            Assert.Equal(-1, manager.IndexOf(1.5));
            Assert.Equal(PropertyInterpolationType.Step, manager.FindLast(x => x.Time < 2).Type);

            manager.Remove(1.0);
            // Removing by time and by key frame leaves only the time-2 key, and its 20 is held
            // back to time 0.
            manager.Remove(manager[0]);
            Assert.Equal(1, manager.Count);
            Assert.Equal(20f, Angle(manager, 0));
        }

        [Fact]
        public void PastingTakesTheValueOfTheSameKindUnderThisName()
        {
            var target = new RadianProperty("X回転", 0);

            // The pasted value keeps this property's name and takes the other's angle; a value of
            // another kind gives null.
            var pasted = (RadianProperty)target.PasteProperty(new RadianProperty("Y回転", 30));

            Assert.Equal("X回転", pasted.PropertyName);
            Assert.Equal(30f, pasted.Angle);
            Assert.Null(target.PasteProperty(new VertexProperty("X回転", new Vertex(1, 2, 3))));
        }
    }
}
