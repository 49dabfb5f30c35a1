/*
 * Records an exchange that sends one byte and receives one byte, with the request and response
 * times, attempt count, waiting interval and a received flag, and adds an Int32 record count.
 * Every property only stores and returns its backing field.
 */
using System;

namespace MilaBex.Core.Entity
{
    public class recordCountSignal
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
        /// <summary>
        /// One byte is sent here, unlike recordContentSignal, which sends an array.
        /// </summary>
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
        private bool _isResponseReceived;

        public bool isResponseReceived
        {
            get { return this._isResponseReceived; }
            set { this._isResponseReceived = value; }
        }
        /// <summary>
        /// Zero by default, so a count of 0 cannot be told apart from one never set unless
        /// isResponseReceived is checked.
        /// </summary>
        private Int32 _recordCount;

        public Int32 recordCount
        {
            get { return this._recordCount; }
            set { this._recordCount = value; }
        }
    }
}
