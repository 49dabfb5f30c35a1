/*
 * Records one request and response exchange: when it was sent and answered, the attempt count, the
 * waiting interval, the single byte sent, the bytes received and whether a reply arrived. The
 * fields are only stored and returned, so callers must keep them consistent.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    public class IDConfirmSignal
    {
        private DateTime _requestTime;

        public DateTime requestTime
        {
            get { return this._requestTime; }
            set { this._requestTime = value; }
        }
        private DateTime _responseTime;

        public DateTime responseTime
        {
            get { return this._responseTime; }
            set { this._responseTime = value; }
        }
        /// <summary>
        /// An Int16 holds at most 32767 attempts.
        /// </summary>
        private Int16 _noOfAttempts;

        public Int16 noOfAttempts
        {
            get { return this._noOfAttempts; }
            set { this._noOfAttempts = value; }
        }
        private int _waitingInterval;

        public int waitingInterval
        {
            get { return this._waitingInterval; }
            set { this._waitingInterval = value; }
        }
        private byte _pcSignal;

        public byte pcSignal
        {
            get { return this._pcSignal; }
            set { this._pcSignal = value; }
        }
        /// <summary>
        /// Unlike the single byte sent, the reply is a list, and it stays null until assigned.
        /// </summary>
        private List<byte> _bpmSignal;

        public List<byte> bpmSignal
        {
            get { return this._bpmSignal; }
            set { this._bpmSignal = value; }
        }
        private bool _isResponseReceived;

        public bool isResponseReceived
        {
            get { return this._isResponseReceived; }
            set { this._isResponseReceived = value; }
        }
    }
}
