/*
 * Records an exchange that sends a byte array and collects the reply bytes, together with the
 * parsed result: a record count, a list of recordStreamFormat entries, and flags for whether a
 * reply came and whether it was valid. It also holds a reference to another instance of itself.
 * All members are plain stored values, so filling them, parsing and keeping the count in step with
 * the list fall to callers.
 */
using System;
using System.Collections.Generic;

namespace MilaBex.Core.Entity
{
    public class recordContentSignal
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
        private Byte[] _pcSignal;

        public Byte[] pcSignal
        {
            get { return this._pcSignal; }
            set { this._pcSignal = value; }
        }
        /// <summary>
        /// Null until assigned; callers must create the list before adding received bytes.
        /// </summary>
        private List<Byte> _bpmSignal;

        public List<Byte> bpmSignal
        {
            get { return this._bpmSignal; }
            set { this._bpmSignal = value; }
        }
        private Int32 _recordCount;

        public Int32 recordCount
        {
            get { return this._recordCount; }
            set { this._recordCount = value; }
        }
        /// <summary>
        /// Reference to another instance of the same type; it is null by default, so a chain of
        /// them ends at the first unset link.
        /// </summary>
        private recordContentSignal _recordContentSignal;

        public recordContentSignal recordContentSignal1
        {
            get { return this._recordContentSignal; }
            set { this._recordContentSignal = value; }
        }
        private List<recordStreamFormat> _allRecords;

        public List<recordStreamFormat> allRecords
        {
            get { return this._allRecords; }
            set { this._allRecords = value; }
        }
        private bool _isResponseReceived;

        public bool isResponseReceived
        {
            get { return this._isResponseReceived; }
            set { this._isResponseReceived = value; }
        }
        /// <summary>
        /// Separate from isResponseReceived: a reply can arrive and still be marked invalid.
        /// </summary>
        private bool _isValidResponse;

        public bool isValidResponse
        {
            get { return this._isValidResponse; }
            set { this._isValidResponse = value; }
        }
    }
}
