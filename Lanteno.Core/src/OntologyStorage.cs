using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;

namespace Lanteno.Core
{
    #region Delegates (( Delegates ))

    #region Event Handler Delegates

    /// <summary>
    /// Provides a delegate for the storage operation events in the event of an object being deleted.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">An argument providing the URI of the deleted object.</param>
    public delegate void OntologyStorageDeletedOperationHandler(object sender, OntologyStorageDeletedOperationEventArgs e);

    #endregion

    #region Event Argument Delegates

    /// <summary>
    /// Provides an event argument for the deletion of an object from the storage medium.
    /// </summary>
    public class OntologyStorageDeletedOperationEventArgs : EventArgs
    {
        /// <summary>
        /// Holds the URI exactly as passed to the constructor; it is not checked, so handlers may
        /// receive null or an empty string.
        /// </summary>
        private String uri;

        /// <summary>
        /// Creates a new instance of the Lanteno.Core.OntologyStorageDeletedOperationEventArgs class.
        /// </summary>
        /// <param name="uri">The Uri of the object that has been deleted.</param>
        public OntologyStorageDeletedOperationEventArgs(String uri)
        {
            this.uri = uri;
        }

        /// <summary>
        /// Returns the Uri of the object that has been deleted.
        /// </summary>
        public String Uri
        {
            get { return uri; }
        }
    }

    #endregion

    #endregion

    #region Ontology Storage Classes (( Ontology Storage Classes ))

    /// <summary>
    /// Used to store <see cref="OwlClass" />es, <see cref="OwlObjectProperty" />s,
    /// <see cref="OwlDatatypeProperty" />s and <see cref="OwlInstance" />s in OWL/RDF format.
    /// </summary>
    /// <remarks>
    /// An <see cref="OntologyStorage" />-derived class is useful for chunking out an application's object model
    /// until it is needed. By doing this, an application's memory usage can be reduced and lowered, allowing
    /// for larger models without decreasing performance.
    /// </remarks>
    public abstract class OntologyStorage
    {
        /// <summary>
        /// Provides protected access to the object's <see cref="OntologyStorageCache">cache</see>.
        /// </summary>
        /// <seealso cref="Cache" />
        protected OntologyStorageCache cache;

        /// <summary>
        /// Occurs when an object is being saved to the object storage. Cancelling this event will
        /// prevent the object being saved to the storage medium (and may lead to errors later).
        /// </summary>
        public abstract event OntologyStorageSavingOperationHandler Saving;

        /// <summary>
        /// Occurs when an object has been saved to the storage medium. Cancelling
        /// this event has no effect.
        /// </summary>
        public abstract event OntologyStorageIOOperationCompleteHandler Saved;

        /// <summary>
        /// Occurs when an object is loading from the storage medium. Specifying a value for
        /// <see cref="OntologyStorageIOOperationCompleteEventArgs.Object" /> property will
        /// prevent the object from being loaded from the storage medium. 
        /// </summary>
        public abstract event OntologyStorageUnresolvedOperationHandler Loading;

        /// <summary>
        /// Occurs when an object has been loaded from the storage medium. Returning a new object
        /// in the <see cref="OntologyStorageIOOperationCompleteEventArgs.Object" /> property will
        /// cause the loaded object (which was a cached item), to be discarded in favour of the new object.
        /// </summary>
        public abstract event OntologyStorageIOOperationCompleteHandler Loaded;

        /// <summary>
        /// Occurs when an object is to be deleted. Cancelling the event will mean the object
        /// does not get removed from the storage medium.
        /// </summary>
        public abstract event OntologyStorageUnresolvedOperationHandler Deleting;

        /// <summary>
        /// Occurs after an object has been deleted from the storage medium.
        /// </summary>
        public abstract event OntologyStorageDeletedOperationHandler Deleted;

        /// <summary>
        /// Gets or sets the cache being used to cache objects from this specific storage instance.
        /// </summary>
        public OntologyStorageCache Cache
        {
            get { return cache; }
            set
            {
                // Only a cache that is being replaced is detached. Reassigning the same cache
                // skips this and falls through to re-attach it.
                if (this.cache != value && this.cache != null)
                    this.cache.Storage = null;

                // Null leaves the storage uncached; Load and Save(Stream) in the storages check
                // for null before using the cache.
                this.cache = value;
                // Setting the cache's Storage subscribes its handlers to this storage's events.
                // That setter unsubscribes before it subscribes, so assigning the same cache twice
                // still leaves one handler per event.
                if (this.cache != null)
                    this.cache.Storage = this;
            }
        }

        /// <summary>
        /// Saves an object (<see cref="OwlObject" />-derived class) to the underlying storage medium.
        /// </summary>
        /// <typeparam name="T">The type of object to save.</typeparam>
        /// <param name="toSave">The object to save to the storage.</param>
        public abstract void Save<T>(T toSave)
            where T : OwlObject;

        /// <summary>
        /// Saves a series of objects (<see cref="OwlObject" />-derived classes) collectively to the underlying storage medium.
        /// </summary>
        /// <typeparam name="T">The type of object to save.</typeparam>
        /// <param name="toSave">The collection of items to save to the storage.</param>
        public abstract void BulkSave<T>(T[] toSave)
            where T : OwlObject;

        /// <summary>
        /// Returns an object (if it exists in this storage, else <c>null</c>), by
        /// looking up the type by the given Uri.
        /// </summary>
        /// <typeparam name="T">The type of object to load.</typeparam>
        /// <param name="uri">The Uri to resolve.</param>
        /// <returns>If the object is not found, <c>null</c>, else the object that was looked up.</returns>
        public abstract T Load<T>(String uri)
            where T : OwlObject;

        /// <summary>
        /// Removes the object (if it exists) from this storage and from any cache for this
        /// storage, by the given URI.
        /// </summary>
        /// <param name="uri">The URI to remove.</param>
        public abstract void Delete(String uri);

        /// <summary>
        /// Determines if the given URI exists in this storage medium.
        /// </summary>
        /// <param name="uri">The URI to resolve.</param>
        /// <returns><c>true</c> if the URI exists in this storage medium, else <c>false</c>.</returns>
        public abstract Boolean Contains(String uri);

        /// <summary>
        /// Saves the underlying storage as an OWL/RDF file to the given stream.
        /// </summary>
        /// <param name="stream">The stream to write the OWL/RDF data to.</param>
        public abstract void Save(Stream stream);
    }

    #endregion

    #region Cache Classes (( Cache Classes ))

    /// <summary>
    /// Provides a base class that is used to cache object from a storage medium
    /// </summary>
    public abstract class OntologyStorageCache
    {
        /// <summary>
        /// Provide protected access to the storage.
        /// </summary>
        protected OntologyStorage storage;

        /// <summary>
        /// Provides protected access to the capacity of the object.
        /// </summary>
        protected Int32 capacity;

        /// <summary>
        /// Provides protected access to the number of hits made to this cache.
        /// </summary>
        protected Int32 cacheHits;

        /// <summary>
        /// Provides protected access to the number of misses made to this cache.
        /// </summary>
        protected Int32 cacheMisses;

        /// <summary>
        /// Initialises a new instance of the <see cref="OntologyStorageCache" /> class.
        /// </summary>
        /// <param name="capacity">The capacity of objects to cache from the underlying storage medium.</param>
        public OntologyStorageCache(Int32 capacity)
        {
            // A capacity of -1 means unbounded to the derived caches; no other value is checked
            // here.
            this.capacity = capacity;
        }

        /// <summary>
        /// Gets or sets the underlying object stored for this cache.
        /// </summary>
        internal OntologyStorage Storage
        {
            get { return this.storage; }
            set
            {
                // Detach from the existing storage medium, if it exists.
                if (this.storage != null)
                {
                    // Event removal matches delegates by target and method, so a newly created
                    // delegate removes the one added earlier. Detaching must happen before the
                    // field changes, or the old storage would keep calling this cache after it
                    // moved.
                    this.storage.Saving -= new OntologyStorageSavingOperationHandler(storage_Saving);
                    this.storage.Saved -= new OntologyStorageIOOperationCompleteHandler(storage_Saved);
                    this.storage.Loading -= new OntologyStorageUnresolvedOperationHandler(storage_Loading);
                    this.storage.Loaded -= new OntologyStorageIOOperationCompleteHandler(storage_Loaded);
                    this.storage.Deleting -= new OntologyStorageUnresolvedOperationHandler(storage_Deleting);
                    this.storage.Deleted -= new OntologyStorageDeletedOperationHandler(storage_Deleted);
                }

                // Update the object.
                this.storage = value;

                // Attach to the new storage medium.
                if (this.storage != null)
                {
                    // Subscriptions go through the events' add accessors, so a storage class that
                    // overrides its events holds these handlers in its own backing fields.
                    this.storage.Saving += new OntologyStorageSavingOperationHandler(storage_Saving);
                    this.storage.Saved += new OntologyStorageIOOperationCompleteHandler(storage_Saved);
                    this.storage.Loading += new OntologyStorageUnresolvedOperationHandler(storage_Loading);
                    this.storage.Loaded += new OntologyStorageIOOperationCompleteHandler(storage_Loaded);
                    this.storage.Deleting += new OntologyStorageUnresolvedOperationHandler(storage_Deleting);
                    this.storage.Deleted += new OntologyStorageDeletedOperationHandler(storage_Deleted);
                }
            }
        }

        /// <summary>
        /// Occurs when an object is being saved to the underlying storage medium in the <see cref="OntologyStorageCache.Storage" />
        /// property.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">The arguments that relate to the event, providing information such as the object being saved.</param>
        /// <seealso cref="OntologyStorageSavingOperationHandler" />
        protected virtual void storage_Saving(Object sender, OntologyStorageSavingOperationEventArgs e) { }

        /// <summary>
        /// Occurs when an object has been successfully saved to the underlying storage medium in the <see cref="OntologyStorageCache.Storage" /> property.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">The arguments that relate to the event, providing information such as the object that has been saved.</param>
        /// <seealso cref="OntologyStorageIOOperationCompleteHandler" />
        protected virtual void storage_Saved(Object sender, OntologyStorageIOOperationCompleteEventArgs e) { }

        /// <summary>
        /// Occurs when an object is being loaded from the underlying storage medium in the <see cref="OntologyStorageCache.Storage" /> property.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">
        /// The arguments that relate to the event. Setting the <see cref="OntologyStorageUnresolvedOperationEventArgs.Object" /> property will mean the object does not get loaded
        /// from the underlying storage medium.
        /// </param>
        /// <seealso cref="OntologyStorageUnresolvedOperationHandler" />
        protected virtual void storage_Loading(Object sender, OntologyStorageUnresolvedOperationEventArgs e) { }

        /// <summary>
        /// Occurs when an object has been successfully loaded from the underlying storage medium in the <see cref="OntologyStorageCache.Storage" /> property.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">The arguments that relate to the event. Setting the <see cref="OntologyStorageIOOperationCompleteEventArgs.Object" /> property will mean the cached object
        /// is no longer used, in favour of the new object.</param>
        /// <seealso cref="OntologyStorageIOOperationCompleteHandler" />
        protected virtual void storage_Loaded(Object sender, OntologyStorageIOOperationCompleteEventArgs e) { }

        /// <summary>
        /// Occurs when an object is being deleted from the underlying storage medium in the <see cref="OntologyStorageCache.Storage" /> property.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">
        /// The arguments that relate to the event. Setting the <see cref="OntologyStorageUnresolvedOperationEventArgs.Object" /> property will mean the object does not get loaded
        /// from the underlying storage medium.
        /// </param>
        /// <seealso cref="OntologyStorageUnresolvedOperationHandler" />
        protected virtual void storage_Deleting(Object sender, OntologyStorageUnresolvedOperationEventArgs e) { }

        /// <summary>
        /// Occurs when an object has been successfully deleted from the underlying storage medium in the <see cref="OntologyStorageCache.Storage" /> property.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">The arguments that relate to the event, providing information such as the URI of the deleted item.</param>
        /// <seealso cref="OntologyStorageIOOperationCompleteHandler" />
        protected virtual void storage_Deleted(Object sender, OntologyStorageDeletedOperationEventArgs e) { }

        /// <summary>
        /// Gets an object, by the given Uri. If the object is not found, <c>null</c> is returned.
        /// </summary>
        /// <typeparam name="T">The type of object to retrive.</typeparam>
        /// <param name="uri">The URI to resolve inside this cache.</param>
        /// <returns>An instance T, if the object is found, else <c>null</c>.</returns>
        public abstract T Get<T>(String uri)
            where T : OwlObject;

        /// <summary>
        /// Determines if the given URI exists in this cache.
        /// </summary>
        /// <param name="uri">The URI to resolve inside this cache.</param>
        /// <returns><c>true</c> if the URI was found in this cache, else <c>false</c>.</returns>
        public abstract Boolean Contains(String uri);

        /// <summary>
        /// Gets the number of objects in this cache.
        /// </summary>
        public abstract int Count { get; }

        /// <summary>
        /// Gets the number of objects the cache can hold from the underlying data storage medium. If this value
        /// is <c>-1</c>, the cache has no upper bound on the amount of objects it can hold.
        /// </summary>
        public Int32 Capacity
        {
            get { return this.capacity; }
        }

        /// <summary>
        /// Gets the number of hits, or successful fetches, to this cache. A hit implies that an object was successfully
        /// fetched from the cache (a resolution of a URI to a cached object), which avoids going out to the database medium.
        /// </summary>
        public Int32 Hits
        {
            get { return this.cacheHits; }
        }

        /// <summary>
        /// Gets the number of misses, or failed fetches, to this cache. A miss implies that an object was not fetched from the
        /// cache (a resolution of a URI out to the underlying data storage medium).
        /// </summary>
        public Int32 Misses
        {
            get { return this.cacheMisses; }
        }

        /// <summary>
        /// Gets the hit ratio (percentage of successful cached fetches, to unsuccessful cached fetches).
        /// </summary>
        public Single HitRatio
        {
            // Hits over all lookups, as a fraction rather than a percentage: 3 hits and 1 miss
            // give 3 / (3 + 1) = 0.75. With no lookups yet, the Single division is 0/0 and yields
            // NaN instead of throwing.
            get { return (Single)this.cacheHits / ((Single)this.cacheHits + (Single)this.cacheMisses); }
        }

        /// <summary>
        /// Clears the cache of a large enough percentage (determined by each individual <see cref="OntologyStorageCache" />-instance) to
        /// stop it consuming too much memory over time.
        /// </summary>
        public abstract void Flush();
    }

    /// <summary>
    /// Provides a base class for caches that hold <see cref="OwlInstance" />s, keyed by their URI.
    /// </summary>
    public abstract class InstanceCache : OntologyStorageCache
    {
        /// <summary>
        /// Provides protected access to the cached instances, keyed by URI.
        /// </summary>
        protected Dictionary<String, OwlInstance> cache;

        /// <summary>
        /// Initialises a new instance of the <see cref="InstanceCache" /> class with the given <paramref name="capacity"/>.
        /// </summary>
        /// <param name="capacity">The size of the cache. This represents the number of objects this cache can hold.</param>
        public InstanceCache(Int32 capacity)
            : base(capacity)
        {
            // -1 (unbounded) starts the dictionary with room for 1000 entries, and it can still
            // grow past that. A capacity below -1 reaches the Dictionary constructor as a negative
            // number, which throws ArgumentOutOfRangeException.
            cache = new Dictionary<String, OwlInstance>(capacity > -1 ? capacity : 1000);
        }

        /// <summary>
        /// Gets an instance by the given Uri, counting a hit or a miss. If the instance is not found, <c>null</c> is returned.
        /// </summary>
        /// <typeparam name="T">The type of object to retrive.</typeparam>
        /// <param name="uri">The URI to resolve inside this cache.</param>
        /// <returns>An instance T, if the object is found, else <c>null</c>.</returns>
        public override T Get<T>(String uri)
        {
            OwlInstance instance;
            // TryGetValue leaves instance null when the URI is absent; a null URI throws
            // ArgumentNullException from the dictionary.
            cache.TryGetValue(uri, out instance);
            if (instance != null)
            {
                // A cached entry of another OwlInstance subtype still counts as a hit, but the
                // as-cast below returns null for it.
                cacheHits++;
                return instance as T;
            }

            // Every lookup that finds nothing counts as a miss, and the caller then goes to the
            // storage medium.
            cacheMisses++;
            return default(T);
        }

        /// <summary>
        /// Removes the instance being deleted from the underlying storage medium from this cache.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">The arguments that relate to the event, providing the URI of the item being deleted.</param>
        protected override void storage_Deleting(Object sender, OntologyStorageUnresolvedOperationEventArgs e)
        {
            // Removal does not look at e.Cancel, so a cancelled delete only costs a later reload
            // of this URI from storage.
            if (cache.ContainsKey(e.Uri))
                cache.Remove(e.Uri);
        }

        /// <summary>
        /// Determines if the given URI exists in this cache.
        /// </summary>
        /// <param name="uri">The URI to resolve inside this cache.</param>
        /// <returns><c>true</c> if the URI was found in this cache, else <c>false</c>.</returns>
        public override Boolean Contains(String uri)
        {
            return cache.ContainsKey(uri);
        }

        /// <summary>
        /// Gets the number of objects in this cache.
        /// </summary>
        public override int Count
        {
            get { return cache.Count; }
        }
    }

    /// <summary>
    /// A cache specialisation that is designed for read-only operations only. It will not make provision for remotely changing objects.
    /// </summary>
    public class ReadCache : InstanceCache
    {
        /// <summary>
        /// Initialises a new instance of the <see cref="ReadCache" /> class with a capacity of <c>1000</c>.
        /// </summary>
        public ReadCache() : base(1000) { }

        /// <summary>
        /// Initialises a new instance of the <see cref="ReadCache" /> class with the given <paramref name="capacity"/>.
        /// </summary>
        /// <param name="capacity">The size of the cache. This represents the number of objects this cache can hold.</param>
        public ReadCache(Int32 capacity) : base(capacity) { }

        /// <summary>
        /// Occurs when an object is being saved to the underlying storage medium in the <see cref="OntologyStorageCache.Storage" />
        /// property. This particular instance of the cache will toss this item because it does not cater for storage medium
        /// modifications.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">The arguments that relate to the event, providing information such as the object being saved.</param>
        /// <seealso cref="OntologyStorageSavingOperationHandler" />
        protected override void storage_Saving(Object sender, OntologyStorageSavingOperationEventArgs e)
        {
            // Saves are not cached here. The old copy is dropped so that the next Load reads the
            // saved state back from storage, and objects that are not instances are ignored.
            OwlInstance instance = e.Object as OwlInstance;
            if (instance != null && cache.ContainsKey(instance.Uri))
                cache.Remove(instance.Uri);
        }

        /// <summary>
        /// Occurs when an object has been successfully loaded from the underlying storage medium in the <see cref="OntologyStorageCache.Storage" /> property.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">The arguments that relate to the event, providing information such as the object that has been loaded.</param>
        /// <seealso cref="OntologyStorageIOOperationCompleteHandler" />
        protected override void storage_Loaded(Object sender, OntologyStorageIOOperationCompleteEventArgs e)
        {
            OwlInstance instance = e.Object as OwlInstance;
            // When the cache holds capacity entries, further loaded instances are not cached and
            // nothing is evicted. With capacity 2 and A and B cached, loading C leaves only A and
            // B. A capacity of -1 removes the limit.
            if (instance != null && (capacity == -1 || cache.Count < capacity))
            {
                // A URI that is loaded again keeps its first cached object, so Add is never
                // reached for a duplicate key.
                if (!cache.ContainsKey(e.Object.Uri))
                    cache.Add(instance.Uri, instance);
            }
        }

        /// <summary>
        /// This particular cache does not cater for underlying storage medium modifications, so this method returns without
        /// doing any work.
        /// </summary>
        public override void Flush() { }
    }

    /// <summary>
    /// A cache specialisation that is designed for both read and write modifications.
    /// </summary>
    public class ReadWriteCache : InstanceCache
    {
        /// <summary>
        /// Provides internal acccess to the synchronization threshold.
        /// </summary>
        private Single syncThreshold;

        /// <summary>
        /// Provides a secondary cache that is used to manage the size of the primary cache.
        /// </summary>
        private CacheQueue queue;

        /// <summary>
        /// Determines if a safety lookup is made before overriding an instance, so as not to lose potential
        /// object data.
        /// </summary>
        private bool makeSafetyLookup;

        /// <summary>
        /// Initialises a new instance of the <see cref="ReadWriteCache"/> class with a capacity of <c>1000</c>.
        /// </summary>
        public ReadWriteCache() : this(1000) { }

        /// <summary>
        /// Initialises a new instance of the <see cref="ReadWriteCache"/> class with the given <paramref name="capacity"/>.
        /// </summary>
        /// <param name="capacity">The size of the cache. This represents the number of objects this cache can hold.</param>
        public ReadWriteCache(Int32 capacity) : this(capacity, 0.25f) { }

        /// <summary>
        /// Initialises a new instance of the <see cref="ReadWriteCache"/> class with the given <paramref name="capacity"/> and
        /// <paramref name="syncThreshold" />.
        /// </summary>
        /// <param name="capacity">The size of the cache. This represents the number of objects this cache can hold.</param>
        /// <param name="syncThreshold">
        /// The percentage threshold indicating the number of unsynchronized items in the queue before a flush is
        /// made. This value should lie between 0 and 1 (<c>0%</c> and <c>100%</c>). A threshold of 0.5 indicates
        /// that after <b>50%</b> of the queue is made up of unsynchronized items, the queue will be flushed.
        /// </param>
        public ReadWriteCache(Int32 capacity, Single syncThreshold)
            : base(capacity)
        {
            // The queue records each instance this cache has taken in, with a flag for whether the
            // storage already holds its current state. Flush writes those that do not, then empties
            // the queue and the cache.
            queue = new CacheQueue(capacity);
            // The one-argument constructor passes 0.25.
            this.syncThreshold = syncThreshold;
            // Off by default, so saving a URI not yet cached costs no database read.
            makeSafetyLookup = false;
        }

        /// <summary>
        /// Gets or sets the synchronization threshold for this cache.
        /// </summary>
        public Single SynchronizationThreshold
        {
            get { return syncThreshold; }
            set { syncThreshold = value; }
        }

        /// <summary>
        /// Determines if a safety loookup is made before overriding an object, so as not to lose potential
        /// object data.
        /// </summary>
        public bool MakeSafetyLookup
        {
            get { return makeSafetyLookup; }
            set { makeSafetyLookup = value; }
        }

        /// <summary>
        /// Occurs when an object is being saved to the underlying storage medium in the <see cref="OntologyStorageCache.Storage" />
        /// property. Before the new instance is added to the cache, the underlying ontology objects are compared for any
        /// inconsistencies or objects that were stored in the database but that were not cached.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">The arguments that relate to the event, providing information such as the object being saved.</param>
        /// <seealso cref="OntologyStorageSavingOperationHandler" />
        protected override void storage_Saving(Object sender, OntologyStorageSavingOperationEventArgs e)
        {
            // Only instances are cached. Classes and properties return before e.Cancel is set, so
            // the storage writes them straight away.
            OwlInstance instance = e.Object as OwlInstance;
            if (instance == null)
                return;

            string uri = instance.Uri;
            if (cache.ContainsKey(uri))
            {
                // For a URI already cached, the saved object replaces the cached one. Its queue
                // entry moves to the end, marked unsynchronized, so the next Flush writes it.
                cache[uri] = instance;
                queue.Remove(uri);
                queue.Add(new CacheItem(instance, false));
            }
            else
            {
                // A full cache is flushed, which writes and clears it, before it takes another.
                if (capacity != -1 && cache.Count >= capacity)
                    Flush();

                if (makeSafetyLookup)
                {
                    // To avoid an endless loop, remove the loading item. Loaded is removed too, so
                    // the database copy is neither cached nor queued in place of this instance.
                    storage.Loading -= new OntologyStorageUnresolvedOperationHandler(storage_Loading);
                    storage.Loaded -= new OntologyStorageIOOperationCompleteHandler(storage_Loaded);
                    // This goes through storage.Load, which counts a miss on this cache.
                    OwlInstance databaseInstance = storage.Load<OwlInstance>(uri);
                    storage.Loading += new OntologyStorageUnresolvedOperationHandler(storage_Loading);
                    storage.Loaded += new OntologyStorageIOOperationCompleteHandler(storage_Loaded);

                    if (databaseInstance != null)
                    {
                        // Object and datatype properties from the stored copy are added onto the
                        // incoming instance, so values held only in the database are kept when the
                        // cached object is later written over it.
                        for (Int32 i = 0; i < databaseInstance.Properties.Object.Count; i++)
                            instance.Properties.Add(databaseInstance.Properties.Object[i]);

                        for (Int32 i = 0; i < databaseInstance.Properties.Datatype.Count; i++)
                            instance.Properties.Add(databaseInstance.Properties.Datatype[i]);
                    }

                    // Marked unsynchronized, so Flush writes the merged instance.
                    queue.Add(new CacheItem(instance, false));
                }
                else
                    queue.Add(new CacheItem(instance, false));

                // No duplicate key is possible here because ContainsKey returned false above.
                cache.Add(uri, instance);
            }

            // Cancelling stops the storage from writing the instance and from raising Saved, so
            // the write waits for Flush. Flush unhooks this handler so that its own bulk save is
            // not cancelled again.
            e.Cancel = true;
        }

        /// <summary>
        /// Occurs when an object has been successfully loaded from the underlying storage medium in the <see cref="OntologyStorageCache.Storage" /> property.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">The arguments that relate to the event. Setting the <see cref="OntologyStorageIOOperationCompleteEventArgs.Object" /> property will mean the cached object
        /// is no longer used, in favour of the new object.</param>
        /// <seealso cref="OntologyStorageIOOperationCompleteHandler" />
        protected override void storage_Loaded(Object sender, OntologyStorageIOOperationCompleteEventArgs e)
        {
            OwlInstance instance = e.Object as OwlInstance;
            // Loaded instances are cached and queued as already synchronized, so Flush does not
            // write unchanged database data back. As in ReadCache, a full cache takes no more.
            if (instance != null && !cache.ContainsKey(instance.Uri) && (capacity == -1 || cache.Count < capacity))
            {
                cache.Add(instance.Uri, instance);
                queue.Add(new CacheItem(instance, true));
            }
        }

        /// <summary>
        /// Occurs when an object is being deleted from the underlying storage medium in the <see cref="OntologyStorageCache.Storage" /> property.
        /// </summary>
        /// <param name="sender">The sender of the event, providing a reference to the underlying storage medium.</param>
        /// <param name="e">
        /// The arguments that relate to the event. Setting the <see cref="OntologyStorageUnresolvedOperationEventArgs.Object" /> property will mean the object does not get loaded
        /// from the underlying storage medium.
        /// </param>
        /// <seealso cref="OntologyStorageUnresolvedOperationHandler" />
        protected override void storage_Deleting(object sender, OntologyStorageUnresolvedOperationEventArgs e)
        {
            // The queue entry is removed so that a pending write for the deleted URI is not
            // replayed by a later Flush. The base then removes the dictionary entry.
            queue.Remove(e.Uri);
            base.storage_Deleting(sender, e);
        }

        /// <summary>
        /// Clears the queue of items and synchronizes those unsynchronized items.
        /// </summary>
        public override void Flush()
        {
            // Pending items are gathered into one array so that the storage receives a single
            // BulkSave call.
            List<OwlInstance> toSave = new List<OwlInstance>();
            for (Int32 i = 0; i < queue.Count; i++)
            {
                if (!queue[i].Synchronized)
                    toSave.Add(queue[i].Instance);
            }

            // Saving and Saved are unhooked for the bulk write. While attached, storage_Saving
            // would cancel each save and re-queue the instance, and nothing would reach the
            // database. Both are re-attached once BulkSave returns or throws; when it throws, the
            // queue is kept, so the next Flush writes its items again.
            storage.Saving -= new OntologyStorageSavingOperationHandler(storage_Saving);
            storage.Saved -= new OntologyStorageIOOperationCompleteHandler(storage_Saved);
            try
            {
                storage.BulkSave<OwlInstance>(toSave.ToArray());
            }
            finally
            {
                storage.Saving += new OntologyStorageSavingOperationHandler(storage_Saving);
                storage.Saved += new OntologyStorageIOOperationCompleteHandler(storage_Saved);
            }

            // Every item is now stored, so the queue and the cache are cleared.
            queue = new CacheQueue(capacity);
            cache.Clear();
        }

        /// <summary>
        /// Provides a queue as a support to the underlying <see cref="InstanceCache.cache" />.
        /// </summary>
        private class CacheQueue : IEnumerable<CacheItem>
        {
            /// <summary>
            /// Entries keep insertion order. A re-saved instance moves to the end through Remove
            /// followed by Add.
            /// </summary>
            private List<CacheItem> cacheList;

            /// <summary>
            /// Creates a new instance of the Lanteno.Core.ReadWriteCache+QueueCache class.
            /// </summary>
            public CacheQueue() : this(1000) { }

            /// <summary>
            /// Creates a new instance of the Lanteno.Core.ReadWriteCache+QueueCache class with the given
            /// <paramref name="capacity"/>.
            /// </summary>
            /// <param name="capacity">The capacity of this object.</param>
            public CacheQueue(Int32 capacity)
            {
                cacheList = new List<CacheItem>();
            }

            /// <summary>
            /// Returns an item from the cache.
            /// </summary>
            /// <param name="index">The index of the item to return.</param>
            /// <returns>An item at a certain index inside the cache.</returns>
            public CacheItem this[Int32 index] { get { return cacheList[index]; } }

            /// <summary>
            /// Gets the count of number of items inside the queue.
            /// </summary>
            public Int32 Count { get { return cacheList.Count; } }

            /// <summary>
            /// Adds an item to this cache.
            /// </summary>
            /// <param name="item">The item to add to the cache.</param>
            public void Add(CacheItem item)
            {
                // No check for an existing entry with the same URI.
                cacheList.Add(item);
            }

            /// <summary>
            /// Removes an item from this cache.
            /// </summary>
            /// <param name="uri">The URI of the items to removes.</param>
            public void Remove(String uri)
            {
                // A linear scan that removes only the first entry with this URI and does nothing
                // when none matches.
                for (Int32 i = 0; i < cacheList.Count; i++)
                {
                    // String == compares by value, so the URI need not be the same string object.
                    if (cacheList[i].Instance.Uri == uri)
                    {
                        cacheList.RemoveAt(i);
                        return;
                    }
                }
            }

            public override string ToString()
            {
                return String.Format("Count = {0}", cacheList.Count);
            }

            #region IEnumerable<QueueItem> Members

            public IEnumerator<CacheItem> GetEnumerator()
            {
                return ((IEnumerable<CacheItem>)cacheList).GetEnumerator();
            }

            #endregion

            #region IEnumerable Members

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return cacheList.GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// Represents an entry in an instance queue.
        /// </summary>
        private class CacheItem : IComparable<CacheItem>
        {
            private OwlInstance instance;
            private bool synchronized;

            /// <summary>
            /// Initialises a new instance of the <see cref="CacheItem"/> class.
            /// </summary>
            /// <param name="instance">The <see cref="OwlInstance"/> being held by this item.</param>
            public CacheItem(OwlInstance instance, bool synchronized)
            {
                this.instance = instance;
                // True means the storage already holds this state; Flush writes only items whose
                // flag is false.
                this.synchronized = synchronized;
            }

            /// <summary>
            /// Gets the instance being held by this item.
            /// </summary>
            public OwlInstance Instance
            {
                get { return this.instance; }
            }

            /// <summary>
            /// Gets whether this instance of the <see cref="OwlInstance"/> being held by this item is synchronized with the underlying
            /// database or not.
            /// </summary>
            public bool Synchronized
            {
                get { return this.synchronized; }
                set { this.synchronized = value; }
            }

            #region IComparable<QueueItem> Members

            /// <summary>
            /// Compares this item with another item based on their URI.
            /// </summary>
            /// <param name="other">The other instance to compare with this instance.</param>
            /// <returns>
            /// A 32-bit signed integer that indicates the lexical relationship between the two comparands.
            /// </returns>
            public int CompareTo(CacheItem other)
            {
                // String.CompareTo compares using the current culture's rules; a null Uri on this
                // item throws NullReferenceException.
                return instance.Uri.CompareTo(other.Instance.Uri);
            }

            #endregion
        }
    }

    #endregion
}
