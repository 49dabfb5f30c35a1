/*
 * Records one exchange in which one byte is sent and one byte is received, along with the request
 * and response times, attempt count, waiting interval and a received flag. It has the same shape
 * as IDConfirmSignal, except that the reply is one byte rather than a list.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class ShakeSignal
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
        private byte _bpmSignal;

        public byte bpmSignal
        {
            get { return this._bpmSignal; }
            set { this._bpmSignal = value; }
        }
        /// <summary>
        /// False by default, so a new instance reads as unanswered until a caller sets it.
        /// </summary>
        private bool _isResponseReceived;

        public bool isResponseReceived
        {
            get { return this._isResponseReceived; }
            set { this._isResponseReceived = value; }
        }
    }
}
