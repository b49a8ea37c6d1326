/*
 * Checks the core runtime: the start state, timers and tasks that run on game time, and
 * ContinuesPath steps. Timed holds attribute-marked methods that TimersManager calls on its
 * target. Each test calls Service or Update once and then advances one 0.1 s frame, so each assert
 * counts calls against the game time that has passed.
 */
using System;
using System.Collections.Generic;
using DalriVex;
using DalriVex.FlatArmy;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class CoreTests
    {
        private class Timed
        {
            public int everySecond;
            public int once;

            /// <summary>
            /// Marked to repeat every second of game time.
            /// </summary>
            [TimersManager.Timer(1f)]
            private void Repeating()
            {
                everySecond++;
            }

            /// <summary>
            /// Marked to run once after 2 s.
            /// </summary>
            [TimersManager.Timer(2f, true)]
            public void OneTime()
            {
                once++;
            }
        }

        [Fact]
        public void StartEntersTheHangar()
        {
            Main main = Host.StartMain();

            Assert.Equal(HangarState.StateName, main.StateMachine.StateName);
            Assert.Equal("HangarState", main.StateMachine.StateName);
        }

        [Fact]
        public void TimersAndTasksRunOnGameTime()
        {
            Host.StartMain();
            var target = new Timed();
            var timers = new TimersManager(target);
            var calls = new List<string>();
            int throws = 0;
            // A second unique task with the same key replaces the first, so "replaced" must never
            // run.
            timers.AddTask(0.5f, () => calls.Add("plain"));
            timers.AddUniqueTask("key", 0.5f, () => calls.Add("replaced"));
            timers.AddUniqueTask("key", 1f, () => calls.Add("unique"));
            // A throwing task runs exactly once, and the other timers keep running after it.
            timers.AddTask(0.1f, () => { throws++; throw new InvalidOperationException(); });

            // 35 services at 0.1 s steps cover 3.4 s of game time. The asserts expect four repeats
            // and one one-shot call.
            for (int frame = 0; frame < 35; frame++)
            {
                timers.Service();
                Engine.Frame(0.1f);
            }

            Assert.Equal(4, target.everySecond);
            Assert.Equal(1, target.once);
            Assert.Equal(new[] { "plain", "unique" }, calls);
            Assert.Equal(1, throws);
        }

        [Fact]
        public void PathRunsEachStatus()
        {
            Host.StartMain();
            var path = new ContinuesPath();
            var log = new List<string>();
            int frame = 0;
            // The step waits until its DeltaF, logged as 0.0, 0.1 and 0.2, reaches 0.15. Next then
            // moves on only on the following frame. NextImmediately runs the third step in the
            // same frame, and Error stops the path before "never".
            path.Add(p =>
            {
                log.Add(frame + " wait " + p.DeltaF.ToString("0.0"));
                return p.DeltaF < 0.15f ? Statuses.Wait : Statuses.Next;
            });
            path.Add(p => { log.Add(frame + " second"); return Statuses.NextImmediately; });
            path.Add(p => { log.Add(frame + " third"); return Statuses.Error; });
            path.Add(p => { log.Add(frame + " never"); return Statuses.Next; });

            for (frame = 0; frame < 6; frame++)
            {
                path.Update();
                Engine.Frame(0.1f);
            }

            Assert.Equal(new[] { "0 wait 0.0", "1 wait 0.1", "2 wait 0.2", "3 second", "3 third" }, log);
        }
    }
}
