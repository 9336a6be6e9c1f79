/*
 * Table event that carries arbitrary code for the table listener to receive through
 * OnCustomAction; the event itself never runs the action. Its Name defaults to the signature of
 * the method that created it, read from the stack, and ToString returns that name.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    public class CustomActionEvent : HoldemTableEvent 
    {
        public System.Action Action { get; set; }
        public string Name { get; set; }

        public CustomActionEvent(Guid tableId, System.Action action)
        {
            this.Action = action;
            this.TableId = tableId;
            this.IsMustExecuteOnJump = false;
            // Frame 1 is normally the method that called this constructor, so Name records who
            // queued the action.
            MethodBase frame = new StackTrace().GetFrame(1).GetMethod();

            this.Name = frame == null ? "(Unknown Method)" : frame.ToString();
        }

        public CustomActionEvent(Guid tableId, string name, System.Action action) : this(tableId, action)
        {
            // A null or empty name keeps the name taken from the stack.
            if(!String.IsNullOrEmpty(name))
                this.Name = name;
        }

        public override string ToString()
        {
            return Name;
        }

        public override void Dispatch(HoldemTableListener holdemTableListener)
        {
            holdemTableListener.OnCustomAction(this);
        }
    }
}
