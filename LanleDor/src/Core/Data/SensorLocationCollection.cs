using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LanleDor.Core.Data
{
    /// <summary>
    /// This class represents a collection of <see cref="SensorLocation"/> instances.
    /// </summary>
    public sealed class SensorLocationCollection 
        : Collection<SensorLocation>
    {
        /// <summary>
        /// The SensorLocation instance whose unique ID equals the supplied unique ID.
        /// </summary>
        public SensorLocation this[UniqueId uniqueId]
        {
            get
            {
                // The lock is on the collection itself, so writers must lock the same object for
                // this to exclude them. Add and Remove here do not.
                lock (this)
                {
                    foreach (var item in this)
                    {
                        // == is reference equality unless UniqueId overloads the operator.
                        if (item.UniqueId == uniqueId)
                        {
                            return item;
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Updates the properties of the <see cref="SensorLocation"/> instance whose unique ID equals
        /// the unique ID value of the supplied <see cref="SensorLocation"/> instance.
        /// </summary>
        /// <param name="location">
        /// The instance containing the new values to update.
        /// </param>
        public void Update(SensorLocation location)
        {
            this.Update(location, false);
        }

        /// <summary>
        /// Updates the properties of the <see cref="SensorLocation"/> instance whose unique ID equals
        /// the unique ID value of the supplied <see cref="SensorLocation"/> instance.
        /// </summary>
        /// <param name="location">
        /// The instance containing the new values to update.
        /// </param>
        /// <param name="addIfNotFound">
        /// Indicates whether the specified instance should be added to the collection if 
        /// an existing instance is not found.
        /// </param>
        public void Update(SensorLocation location, bool addIfNotFound)
        {
            this.Update(
                location.UniqueId, 
                location.Latitude, 
                location.Longitude, 
                location.LatitudeDirection, 
                location.LongitudeDirection,
                addIfNotFound);
        }

        /// <summary>
        /// Updates the properties of the <see cref="SensorLocation"/> instance whose unique ID equals
        /// the specified unique ID.
        /// </summary>
        /// <param name="uniqueId">
        /// The unique ID.
        /// </param>
        /// <param name="latitude">
        /// The latitudinal value.
        /// </param>
        /// <param name="longitude">
        /// The longitudinal value.
        /// </param>
        /// <param name="latDirection">
        /// The latitudinal direction.
        /// </param>
        /// <param name="lonDirection">
        /// The longitudinal direction.
        /// </param>
        public void Update(UniqueId uniqueId, double latitude, double longitude,
            LatitudeDirection latDirection, LongitudeDirection lonDirection)
        {
            this.Update(uniqueId, latitude, longitude, latDirection, lonDirection, false);
        }

        /// <summary>
        /// Updates the properties of the <see cref="SensorLocation"/> instance whose unique ID equals
        /// the specified unique ID.
        /// </summary>
        /// <param name="uniqueId">
        /// The unique ID.
        /// </param>
        /// <param name="latitude">
        /// The latitudinal value.
        /// </param>
        /// <param name="longitude">
        /// The longitudinal value.
        /// </param>
        /// <param name="latDirection">
        /// The latitudinal direction.
        /// </param>
        /// <param name="lonDirection">
        /// The longitudinal direction.
        /// </param>
        /// <param name="addIfNotFound">
        /// Indicates whether to add a new instance to the collection if a match is not found
        /// whose unique ID equals the specified unique ID.
        /// </param>
        public void Update(UniqueId uniqueId, double latitude, double longitude,
            LatitudeDirection latDirection, LongitudeDirection lonDirection, bool addIfNotFound)
        {
            // The entry is updated in place and is not replaced, so any references already held
            // elsewhere see the new values.
            SensorLocation location = this[uniqueId];

            if (location != null)
            {
                location.Latitude = latitude;
                location.Longitude = longitude;
                location.LatitudeDirection = latDirection;
                location.LongitudeDirection = lonDirection;
            }
            else
            {
                if (addIfNotFound)
                {
                    // When no match is found, Add is still reached; its own Contains check means a
                    // duplicate ID is never added twice.
                    this.Add(uniqueId, latitude, longitude, latDirection, lonDirection);
                }
                else
                {
                    // A missing ID without addIfNotFound is an error, so the plain Update
                    // overloads require the ID to exist.
                    throw new ArgumentException(string.Format(
                        "The SensorLocation with unique ID {0} was not found in this collection.", 
                        uniqueId));
                }
            }

            return;
        }

        /// <summary>
        /// Adds a new instance to the <see cref="SensorLocationCollection"/>.
        /// </summary>
        /// <param name="uniqueId">
        /// The unique ID.
        /// </param>
        /// <param name="latitude">
        /// The latitudinal value.
        /// </param>
        /// <param name="longitude">
        /// The longitudinal value.
        /// </param>
        /// <param name="latDirection">
        /// The latitudinal direction.
        /// </param>
        /// <param name="lonDirection">
        /// The longitudinal direction.
        /// </param>
        public void Add(UniqueId uniqueId, double latitude, double longitude,
            LatitudeDirection latDirection, LongitudeDirection lonDirection)
        {
            // Duplicate IDs are silently ignored, and the existing coordinates are kept.
            if (!this.Contains(uniqueId))
            {
                base.Add(new SensorLocation(uniqueId, latitude, longitude, latDirection, lonDirection));
            }

            return;
        }

        /// <summary>
        /// Removes the instance with the specified unique ID from the collection.
        /// </summary>
        public void Remove(UniqueId uniqueId)
        {
            SensorLocation location = this[uniqueId];
            if (location != null)
            {
                base.Remove(location);
            }

            return;
        }

        /// <summary>
        /// Determines whether an instance whose unique ID equals the specified
        /// unique ID is contained within the collection.
        /// </summary>
        public bool Contains(UniqueId uniqueId)
        {
            lock (this)
            {
                foreach (var item in this)
                {
                    if (item.UniqueId == uniqueId)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SensorLocationCollection()
        {
        }
    } // End Class SensorLocationCollection
} // End Namespace LanleDor.Core.Data
