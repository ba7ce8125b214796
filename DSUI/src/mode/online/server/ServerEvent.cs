/*
 * Base class for an event sent by the server. Its state moves from Init to Doing to Complete, its
 * handler runs at most once on its own thread, and on completion it removes itself from the owning
 * ServerEventCtrl's queue.
 */
using System;

using DSUI.com.lanmeno.dsclient.ui.command;
using DSUI.com.lanmeno.dsclient.ui.net;
using DSUI.com.lanmeno.dsclient.ui.mode.online;
using System.Threading;

namespace DSUI.com.lanmeno.dsclient.ui.mode.online.server
{
	public class ServerEvent
	{
		public const int EventState_Init = 0;
		public const int EventState_Doing = 1;
		public const int EventState_Complete = 2;

		public int eventType;
		public int eventState;
		public DateTime eventTime = DateTime.Now;
		public bool isNewEvent = true;
		private Thread eventHandler;
		public ServerEventCtrl seCtrl;

		public ServerEvent(ServerEventCtrl ctrl)
		{
			seCtrl = ctrl;
		}

		public virtual string getEventTime()
		{
			return eventTime.ToString("yyyy/MM/dd HH:mm:ss");
		}

		public virtual string getEventType()
		{
			return "ServerEvent";
		}

		public virtual string getEventMsg()
		{
			return "Default Server Event.";
		}

		public virtual bool isEventNew()
		{
			// An event timed exactly at showHistorySETimeStamp does not count as new.
			if (eventTime > seCtrl.showHistorySETimeStamp)
			{
				return true;
			}
			return false;
		}

		public void doEvent()
		{
			// The null check on eventHandler means repeated calls start only one thread; the state
			// is set to Doing before the thread starts.
			if (eventHandler == null)
			{
				eventState = EventState_Doing;
				eventHandler = GUICtrl.getInstance().newThread(new ThreadStart(doEventRun));
				eventHandler.Start();
			}
		}

		public void completeEvent()
		{
			eventState = EventState_Complete;
			seCtrl.removeEventFromQueue(this);
		}

		public virtual void cancelEvent()
		{
			
		}

		/// <summary>
		/// The default handler completes at once; an override that never calls completeEvent leaves
		/// the event in the queue.
		/// </summary>
		protected virtual void doEventRun()
		{
			this.completeEvent();
		}

		public virtual void eventAction()
		{
			// do nothing
		}

		/// <summary>
		/// In old mode the event's own action runs; otherwise the history form opens.
		/// </summary>
		public virtual void messageAction()
		{
			if (seCtrl.isOldMode())
			{
				this.eventAction();
				return;
			}
			seCtrl.showHistorySEForm();
		}

		public virtual void cleanEvent()
		{
			// do nothing
		}
	}
}
