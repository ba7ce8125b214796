/*
 * Bounded history of when operations of one alert type were done, oldest at index 0; adding to a
 * full queue drops the oldest entry, and capacity zero disables recording.
 */
using System;
using System.Collections.Generic;

namespace DSUI.com.lanmeno.dsclient.ui.alert
{
    public class AlertQueue
    {
        private AlertCtrl alertCtrl;
        private List<AlertItem> queue;
        private int queueSize;

        public AlertQueue(AlertCtrl ctrl, int size)
        {
            alertCtrl = ctrl;
            queueSize = size;
            queue = new List<AlertItem>(queueSize);
        }

        /// <summary>
        /// Capacity zero empties the queue; otherwise oldest entries are dropped until fewer than
        /// size remain, so capacity 3 with 5 entries leaves 2.
        /// </summary>
        public void init_SettingChange(int size)
        {
            queueSize = size;
            if (queueSize == 0)
            {
                queue.Clear();
                return;
            }

            while (queue.Count >= queueSize)
            {
                queue.RemoveAt(0);
            }
        }

        public int size()
        {
            return queue.Count;
        }

        /// <summary>
        /// lastCount 1 gives the newest entry and lastCount equal to size() the oldest; values
        /// outside that range throw.
        /// </summary>
        public AlertItem getLastItem(int lastCount)
        {
            return queue[queue.Count - lastCount];
        }

        public void addItem()
        {
            if (queueSize == 0)
            {
                return;
            }

            AlertItem item = new AlertItem();
            item.type = alertCtrl.alertType;
            item.doTime = DateTime.Now;

            // 保持 Queue Size Limit
            if (queue.Count >= queueSize)
            {
                queue.RemoveAt(0);
            }
            queue.Add(item);
        }

        public void cleanQueue()
        {
            queue.Clear();
        }
    }
}
