namespace FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID {
    using System;
    /// <summary>
    /// Data about the electrical signal ID and the timestamp period that the signal was measured with the channel.
    /// </summary>
    public class IDAndStartEndTimes : System.IComparable {
        private uint _ID;
        private Int64 _StartTime;
        private Int64 _EndTime;

        /// <summary>
        /// Initializes a new instance of the <see cref="IDAndStartEndTimes"/> class.
        /// </summary>
        /// <param name="chanelID"> ID of the channel. </param>
        /// <param name="startTime"> start time. </param>
        public IDAndStartEndTimes(uint chanelID, Int64 startTime) {
            // Zero is rejected here, so the start must be at least 1.
            if (startTime < 1) {
                throw new ArgumentException("start time must be positive value.");
            }

            _ID = chanelID;
            _StartTime = startTime;
            // Int64.MaxValue marks an open end that has not been set yet, so any later time counts
            // as inside the range.
            _EndTime = Int64.MaxValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IDAndStartEndTimes"/> class.
        /// </summary>
        /// <param name="chanelID"> ID of the channel. </param>
        /// <param name="startTime"> start time. </param>
        /// <param name="endTime"> end time. </param>
        public IDAndStartEndTimes(uint chanelID, Int64 startTime, Int64 endTime) {
            // Zero is accepted for either time here, but the end must still be strictly after the
            // start.
            if ((endTime < 0) || (startTime < 0)) {
                throw new ArgumentException("start time and end time must be positive values.");
            }

            if (endTime <= startTime) {
                throw new System.ArgumentException("End time must be bigger then start time.");
            }

            _ID = chanelID;
            _StartTime = startTime;
            _EndTime = endTime;
        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="IDAndStartEndTimes"/> class.
        /// </summary>
        /// <param name="data"> Copies another instance. </param>
        public IDAndStartEndTimes(IDAndStartEndTimes data) {
            if (data == null) {
                throw new ArgumentNullException("data");
            }

            _ID = data.ID;
            _StartTime = data.StartTime;
            _EndTime = data.EndTime;
        }

        /// <summary>
        /// Gets the channel ID.
        /// </summary>
        public uint ID {
            get { return _ID; }
        }

        /// <summary>
        /// Gets the start time.
        /// </summary>
        public Int64 StartTime {
            get { return _StartTime; }
        }

        /// <summary>
        /// Gets the end time.
        /// </summary>
        public Int64 EndTime {
            get { return _EndTime; }
        }

        /// <summary>
        /// Sets the EndTime to endTime.
        /// </summary>
        /// <param name="endTime"> new end time for the range. </param>
        /// <returns> true if succeeded and false otherwise. </returns>
        /// <exception cref="System.ArgumentException">
        /// * endTime is before the start time.
        /// </exception>
        public bool UpdateEndTime(Int64 endTime) {
            // The new end may be earlier or later than the current one, and the only rule is that
            // it stays strictly after the start. Passing Int64.MaxValue reopens the range.
            if (endTime <= StartTime) {
                throw new System.ArgumentException("End time is before the start time.");
            }

            _EndTime = endTime;
            // Every bad input throws instead, so a call that returns always returns true.
            return true;
        }

        /// <summary>
        /// Compares between objects by their start times.
        /// </summary>
        /// <param name="obj"> other to compare with. </param>
        /// <returns>   A signed number indicating the relative values of this instance and value.
        ///             Less than zero - This instance is less than value.
        ///             Zero - This instance is equal to value.
        ///             Greater than zero - This instance is greater than value.
        ///             </returns>
        public int CompareTo(object obj) {
            IDAndStartEndTimes idDataToCompare = obj as IDAndStartEndTimes;

            // Only start time is compared, so two records with the same start but a different ID
            // or end compare as zero here while Equals returns false.
            if (_StartTime < idDataToCompare.StartTime) {
                return -1;
            }             else if (_StartTime > idDataToCompare.StartTime) {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Checks if {obj} is equal to this object.
        /// </summary>
        /// <param name="obj"> Other object to compare to. </param>
        /// <returns> true if equals and false otherwise. </returns>
        public override bool Equals(object obj) {
            IDAndStartEndTimes idDataToCompare = obj as IDAndStartEndTimes;
            if (idDataToCompare == null) {
                return false;
            }

            // All three fields must match, so the same channel ID and start time with a different
            // end time are not equal.
            if (_ID.Equals(idDataToCompare.ID) == false) {
                return false;
            }

            if (_StartTime.Equals(idDataToCompare.StartTime) == false) {
                return false;
            }

            if (_EndTime.Equals(idDataToCompare.EndTime) == false) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hash built from the ID and the start time, which never change.
        /// </summary>
        /// <returns> The hash. </returns>
        public override int GetHashCode() {
            // End time is left out because UpdateEndTime can change it, so the hash stays stable
            // while the record sits in a hashed set. Records that are equal share ID and start
            // time, so they always get the same hash. Example: ID 2 and start 10 give (2 * 397) ^
            // 10 = 794 ^ 10 = 784.
            return (_ID.GetHashCode() * 397) ^ _StartTime.GetHashCode();
        }         //// GetHashCode
    }     //// IDAndStartEndTimes

}     //// namespace FENROBEX.Data.Configurations.ElectricalMapping.ByElectricalIDFromChannelID
