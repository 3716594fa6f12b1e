/*
 * Runs stock behavior tasks on a behavior tree in a test game host and checks what they do once
 * frames pass. The first test queues tasks that set a position, take the absolute value of a named
 * shared float, wait for a key and then log, and checks each effect before and after a simulated
 * key press. The second test runs one external tree through two behaviors: one uses it directly
 * and the other reaches it through a reference task.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Unity.Math;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityInput;
using BehaviorDesigner.Runtime.Tasks.Unity.UnityTransform;
using UnityEngine;
using UnityEngine.Host;
using Xunit;

namespace Game.Tests
{
    public class BehaviorTaskTests
    {
        [Fact]
        public void StockTasksRunOnABehaviorTree()
        {
            using var game = new Game();
            var tree = new GameObject("hero").AddComponent<BehaviorTree>();
            // The cast turns -5 into a shared float stored under the name "F". FloatAbs reaches it
            // only by that name, so the check below reads 5.
            tree.SetVariable("F", (SharedFloat)(-5f));
            tree.SetTasks(
                new SetLocalPosition { localPosition = new Vector3(1, 2, 3) },
                new FloatAbs { floatVariable = new SharedFloat { Name = "F" } },
                new IsKeyDown { key = KeyCode.Space },
                new Log { text = "key seen" });
            // One frame sets the position and the absolute value, but the log stays absent because
            // no key is down for IsKeyDown.
            game.Frames(1);
            Assert.Equal(new Vector3(1, 2, 3), tree.transform.localPosition);
            Assert.Equal(5f, ((SharedFloat)tree.GetVariable("F")).Value);
            Assert.DoesNotContain("key seen", game.Logs);
            // A key pressed between frames lets the next frame pass IsKeyDown and reach Log.
            Player.PressKey(KeyCode.Space);
            game.Frames(1);
            Assert.Contains("key seen", game.Logs);
        }

        [Fact]
        public void ExternalTreeIsCopiedPerBehaviorThroughAReference()
        {
            using var game = new Game();
            var shared = ScriptableObject.CreateInstance<ExternalBehaviorTree>();
            shared.SetTasks(new SetLocalScale { localScale = new Vector3(2, 2, 2) }, new FloatAbs { floatVariable = new SharedFloat { Name = "F" } });
            var a = new GameObject("a").AddComponent<BehaviorTree>();
            a.ExternalBehavior = shared;
            var b = new GameObject("b").AddComponent<BehaviorTree>();
            // Only b has F, so the 3 read back shows the referenced tasks ran against b's own
            // variables.
            b.SetVariable("F", (SharedFloat)(-3f));
            b.SetTasks(new BehaviorTreeReference { externalBehaviors = new ExternalBehavior[] { shared } });
            game.Frames(1);
            Assert.Equal(2f, a.transform.localScale.x);
            Assert.Equal(2f, b.transform.localScale.x);
            Assert.Equal(3f, ((SharedFloat)b.GetVariable("F")).Value);
        }
    }
}
