/*
 * Table event naming a storyboard to play, with optional actions for before and after, delivered
 * through OnCustomUIAction; the event never invokes the actions itself. Like CustomActionEvent, it
 * takes its default Name from the calling method on the stack, and ToString returns that name.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using Weltador.Holdem.Listener;

namespace Weltador.Holdem.Event.Table
{
    public class CustomUIAnimationEvent : HoldemTableEvent 
    {
        public string Name { get; set; }
        public string StoryboardName { get; set; }
        public System.Action PrepareAction { get; set; }
        public System.Action CompleteAction { get; set; }

        /// <summary>
        /// The prepare and complete actions default to null when omitted.
        /// </summary>
        public CustomUIAnimationEvent(Guid tableId, string storyboardName, System.Action prepareAction = null, System.Action completeAction = null)
        {
            StoryboardName = storyboardName;
            PrepareAction = prepareAction;
            CompleteAction = completeAction;
            this.TableId = tableId;
            // Set explicitly to false, the same value the auto-property would already hold.
            this.IsMustExecuteOnJump = false;
            // Frame 1 is normally the method that called this constructor, so Name records who
            // queued the animation.
            MethodBase frame = new StackTrace().GetFrame(1).GetMethod();

            this.Name = frame == null ? "(Unknown Method)" : frame.ToString();
        }

        public CustomUIAnimationEvent(Guid tableId, string name, string storyboardName, System.Action prepareAction = null, System.Action completeAction = null) : this(tableId, storyboardName, prepareAction, completeAction)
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
            holdemTableListener.OnCustomUIAction(this);
        }
    }
}
