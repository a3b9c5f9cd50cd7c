/*
 * Groups messages to send through MessageCenter in insertion order. A check hook can cancel the
 * batch by clearing allow, and a finish hook runs either way.
 */
using ObdaZa;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObdaZa
{
    public class MsgTransction
    {
        public List<MessageBase> messageQueen;
        public string id;
        public Action onCheck;
        public Action onFinish;
        public bool allow = true;

        public MsgTransction()
        {
            messageQueen = new List<MessageBase>();
            onCheck = () =>
            {
                return;
            };
            onFinish = () =>
            {
                // The default finish empties and nulls the list, so each transaction supports one
                // Start unless onFinish is replaced.
                Destory();
             
                return;
            };
        }

        public void AddMessage(params MessageBase[] messages)
        {
            messageQueen.AddRange(messages);
        }

        public void Start()
        {
            // onCheck runs first so it can set allow to false, in which case no message is sent.
            onCheck();
            if (!allow)
            {
                onFinish();
                return;
            }
            for (int i = 0; i < messageQueen.Count; i++)
            {
                MessageBase msg = messageQueen[i];
                MessageCenter.Instance.SendMsg(msg);
            }
            onFinish();
        }

        static Action xx;

        private void Destory()
        {
            messageQueen.Clear();
            messageQueen = null;
        }
    }
}
