/*
 * Runs a small light-switch state machine to check how a StateGraph asset drives the machine. A
 * named event follows the current state's edge, or else a global edge. A state can finish itself
 * from Execute, and a message the state accepts queues a change. The graph is built in code and
 * set on the component before Awake through Loader.Add. Start then initialises the machine and
 * fires its start event, whose global edge enters Off.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests.Framework
{
    // A machine as the game writes one (BattleStateManager): states nested, graph from an asset.
    public class LightMachine : StateMachine<LightMachine>
    {
        /// <summary>
        /// Records every Enter and Exit in order, which is how the tests check the path the machine
        /// took.
        /// </summary>
        public List<string> Log = new List<string>();
        public int Ticks;

        void Start()
        {
            // Initialise has to run before StartEvent, so that the start event can find its global
            // edge into Off.
            Initialise();
            StartEvent();
        }

        [StateAttribute("Off", "Off_id_0")]
        public class Off : State<LightMachine>
        {
            public override void Enter() { Owner.Log.Add("enter Off"); }
            public override void Exit() { Owner.Log.Add("exit Off"); }
        }

        [StateAttribute("Warming", "Warming_id_1")]
        public class Warming : State<LightMachine>
        {
            /// <summary>
            /// Entering Warming resets the count, so each visit takes three fresh Execute calls.
            /// </summary>
            public override void Enter() { Owner.Log.Add("enter Warming"); Owner.Ticks = 0; }
            /// <summary>
            /// The third Execute after entering reports the state complete, which leads to On
            /// through the "finished" edge.
            /// </summary>
            public override void Execute() { if (++Owner.Ticks == 3) StateComplete(); }
        }

        [StateAttribute("On", "On_id_2")]
        public class On : State<LightMachine>
        {
            public override void Enter() { Owner.Log.Add("enter On"); }
            public override bool OnMessage(string message, object data)
            {
                // Returning false for any other message lets the machine treat it as unhandled.
                if (message != "Flick") return false;
                // Off is found through the graph's state instances, which are shared with the
                // machine.
                ChangeState(Owner.CurrentStateFor("Off"));
                return true;
            }
        }

        public State<LightMachine> CurrentStateFor(string id)
        {
            // The lookup compares UniqueID by prefix, so "Off" matches "Off_id_0". It returns the
            // first state that matches, or null if none does.
            foreach (StateDefinition d in Graph.States) if (d.UniqueID.StartsWith(id)) return (State<LightMachine>)d.Instance;
            return null;
        }
    }

    [Collection("PlayerLoop")]
    public class StateMachineTests
    {
        public StateMachineTests() { PlayerLoop.Reset(); }

        static EventDefinition Event(string id, string name) { return new EventDefinition { UniqueID = id, Name = name }; }
        static StateTransition Edge(string eventId, string stateId) { return new StateTransition { EventID = eventId, StateID = stateId }; }

        static StateDefinition StateOf(System.Type type, params StateTransition[] transitions)
        {
            // UniqueID is not set here. It comes from the StateAttribute on the type.
            StateDefinition d = new StateDefinition { StateType = type };
            d.Transitions = new List<StateTransition>(transitions);
            return d;
        }

        static StateGraph LightGraph()
        {
            StateGraph graph = ScriptableObject.CreateInstance<StateGraph>();
            graph.Events.Add(Event("e0", "start"));
            graph.Events.Add(Event("e1", "switch_on"));
            graph.Events.Add(Event("e2", "finished"));
            // Off leads to Warming on "switch_on", Warming leads to On on "finished", and On has
            // no edges.
            graph.States.Add(StateOf(typeof(LightMachine.Off), Edge("e1", "Warming_id_1")));
            graph.States.Add(StateOf(typeof(LightMachine.Warming), Edge("e2", "On_id_2")));
            graph.States.Add(StateOf(typeof(LightMachine.On)));
            // The only global edge is "start", which leads to Off from any state.
            graph.GlobalTransitions.Add(Edge("e0", "Off_id_0"));
            return graph;
        }

        static LightMachine Build(StateGraph graph)
        {
            // m_graph is set before the machine wakes, as it would be for a graph saved in a
            // scene.
            return Loader.Add<LightMachine>(new GameObject("Light"), "m_graph", graph);
        }

        [Fact]
        public void EventsMoveTheMachineAlongTheGraphsTransitions()
        {
            LightMachine machine = Build(LightGraph());
            // One frame runs Start, which initialises the machine and enters Off.
            PlayerLoop.Frame();
            Assert.IsType<LightMachine.Off>(machine.CurrentState);

            machine.SendEvent("switch_on");
            // SendEvent changes state at once, without waiting for a frame.
            Assert.IsType<LightMachine.Warming>(machine.CurrentState);

            // Warming finishes itself on its third Execute; "finished" leads to On.
            PlayerLoop.Run(2);
            // Two Execute calls bring the count to 2, so the machine stays in Warming.
            Assert.IsType<LightMachine.Warming>(machine.CurrentState);
            PlayerLoop.Frame();
            Assert.IsType<LightMachine.On>(machine.CurrentState);

            // A message the state takes queues a change, applied after the next Execute.
            machine.ProcessMessage("Flick");
            PlayerLoop.Frame();
            Assert.IsType<LightMachine.Off>(machine.CurrentState);
            // Exit is only logged by Off, so leaving Warming and On adds no lines.
            Assert.Equal(new[] { "enter Off", "exit Off", "enter Warming", "enter On", "enter Off" }, machine.Log);
        }

        [Fact]
        public void UnknownOrUnmatchedEventsLeaveTheStateAlone()
        {
            LightMachine machine = Build(LightGraph());
            PlayerLoop.Frame();

            machine.SendEvent("no_such_event");
            // No such event exists at all, and the next one has no edge from Off, so neither
            // enters or exits any state.
            machine.SendEvent("finished");   // Off has no "finished" edge and there is no global one
            Assert.IsType<LightMachine.Off>(machine.CurrentState);
            Assert.Equal(new[] { "enter Off" }, machine.Log);
        }

        [Fact]
        public void StateAttributeGivesTheStateItsIdAndName()
        {
            StateDefinition d = StateOf(typeof(LightMachine.Warming));
            Assert.Equal("Warming_id_1", d.UniqueID);
            // The name comes from the attribute's first argument.
            Assert.Equal("Warming", StateDefinition.GetAttributes(typeof(LightMachine.Warming)).Name);
        }
    }
}
