/*
 * Runs a pushdown state machine fed one input at a time. When the stack is empty, templates are
 * tried in registration order, and a clone of the first one whose fetch accepts the input is
 * pushed. Each input goes to the top state until some state returns true. A state that sets finish
 * is popped, and returning false hands the same input to whatever is on top next.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LuaInterface;

public class StateMachine<Input, InstanceMachine> where InstanceMachine : class
{
    public class State
    {
        public InstanceMachine mc;
        public bool finish;

        public State() { }

        public virtual bool fetch(Input input)    //in idle state, input suitable or not, ret true is OK, ret false is continue loop.
        {
            return false;
        }
        public virtual bool get(Input input)   //in this state expect input, ret true to continue, ret false to next loop.
        {
            return true;
        }

        public State clone()
        {
            // Makes a fresh instance of the runtime type through the executing assembly, so a
            // state type needs a parameterless constructor and must live in that assembly; only mc
            // is carried over, and all other fields start fresh.
            string name = GetType().FullName;
            System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
            State state = assem.CreateInstance(name) as State;
            state.mc = mc;
            return state;
        }
    }

    protected Stack<State> stateStack = new Stack<State>();
    List<State> templates = new List<State>();

    public StateMachine() { }
    public void registerTemplate(State s)
    {
        s.mc = this as InstanceMachine;
        templates.Add(s);
    }

    public void get(Input input)
    {
        bool ret = false;
        int cnt = 0;
        while (!ret)
        {
            // Caps the passes per input at 1000 and throws if states keep returning false without
            // consuming it.
            if (++cnt > 1000)
            {
                throw new Exception("状态机溢出：" + this.GetType().Name);
            }

            if (stateStack.Count == 0)
            {
                foreach (State s in templates)
                {
                    if (s.fetch(input))
                    {
                        push(s.clone());
                        break;
                    }
                }

                // No template accepts the input, so it is dropped.
                if (stateStack.Count == 0) break;
            }

            ret = stateStack.Peek().get(input);
            if(stateStack.Peek().finish){
                // Pops directly, so onLeave and onResume are not called for finished states.
                stateStack.Pop();
            }
            
        }
    }

    public void push(State st)
    {
        if (stateStack.Count > 0)
        {
            onPause(stateStack.Peek());
        }
        stateStack.Push(st);
        st.mc = this as InstanceMachine;
        onEnter(st);
    }
    public void pop()
    {
        onLeave(stateStack.Pop());
        if (stateStack.Count > 0)
        {
            onResume(stateStack.Peek());
        }
    }

    public virtual void onEnter(State st) { }
    public virtual void onLeave(State st) { }

    public virtual void onPause(State st) { }
    public virtual void onResume(State st) { }
}
