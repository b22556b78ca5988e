/*
 * Watches six network-service entity keys in the SystemConfiguration dynamic store and invokes
 * registered handlers whenever any of them changes. The constructor creates the store with a
 * native callback, builds and registers the keys, and adds the store's run-loop source to the main
 * run loop, after which changes arrive through WatchSystemPreferencesforChanges. Handlers are
 * added and removed by compare-and-swap on one delegate field. Dispose and the finalizer both end
 * in CleanupOnDemand, which treats a non-zero _CFRunLoop as the sign that the source is still
 * registered.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using App.Text;

using static SystemConfiguration.DynamicStore;

namespace Desktop
{
	public class NetworkReachabilityMonitor : IDisposable
	{
		private delegate void ReachabilityCallback(IntPtr store, IntPtr changedKeys, IntPtr info);

		/// <summary>
		/// Holding the delegate in a field keeps it reachable while native code may call through
		/// _callbackFuncPtr; a collected delegate would leave that pointer dangling.
		/// </summary>
		private ReachabilityCallback _callback;

		/// <summary>
		/// All subscribed handlers combined into one delegate, always replaced as a whole rather
		/// than mutated.
		/// </summary>
		private EventHandler<EventArgs> _networkStatusChanged;

		private DynamicStoreContext _context;

		private IntPtr _callbackFuncPtr;

		private IntPtr _store;

		private IntPtr _notificationKey1;

		private IntPtr _notificationKey2;

		private IntPtr _notificationKey3;

		private IntPtr _notificationKey4;

		private IntPtr _notificationKey5;

		private IntPtr _notificationKey6;

		private IntPtr _notificationKeys;

		private IntPtr _CFRunLoopSource = IntPtr.Zero;

		/// <summary>
		/// Non-zero only while the source is registered; CleanupOnDemand reads it as that flag.
		/// </summary>
		private IntPtr _CFRunLoop = IntPtr.Zero;

		private IntPtr _CFRunLoopMode;

		/// <summary>
		/// These CFString handles are created by field initializers, so they exist before the
		/// constructor runs Initialize.
		/// </summary>
		private IntPtr _symbol_storeName = __CFStringMakeConstantString(StringTable.S());

		private IntPtr _symbol_domain = __CFStringMakeConstantString(StringTable.s());

		private IntPtr _symbol_serviceId = __CFStringMakeConstantString(StringTable.T());

		private IntPtr _symbols_entity1 = __CFStringMakeConstantString(StringTable.t());

		private IntPtr _symbols_entity2 = __CFStringMakeConstantString(StringTable.U());

		private IntPtr _symbols_entity3 = __CFStringMakeConstantString(StringTable.u());

		private IntPtr _symbols_entity4 = __CFStringMakeConstantString(StringTable.V());

		private IntPtr _symbols_entity5 = __CFStringMakeConstantString(StringTable.v());

		private IntPtr _symbols_entity6 = __CFStringMakeConstantString(StringTable.W());

		private IntPtr _symbol_runLoopModeName = __CFStringMakeConstantString(StringTable.w());

		private IntPtr _symbol_bundleIdentifier = __CFStringMakeConstantString(StringTable.X());

		/// <summary>
		/// SYSTEM RESOURCE ALLOCATION
		/// </summary>
		public NetworkReachabilityMonitor()
		{
			Initialize();
		}

		~NetworkReachabilityMonitor()
		{
			ReleaseResources(false);
		}

		public void AddChangedHandler(EventHandler<EventArgs> value)
		{
			// Combine with the value read, then publish only if the field still holds that value;
			// if another thread swapped it in between, CompareExchange returns the newer delegate
			// and the combine is redone on it.
			EventHandler<EventArgs> current = _networkStatusChanged;
			EventHandler<EventArgs> expected;
			do
			{
				expected = current;
				EventHandler<EventArgs> combined = (EventHandler<EventArgs>)Delegate.Combine(expected, value);
				current = Interlocked.CompareExchange(ref _networkStatusChanged, combined, expected);
			}
			while (!ReferenceEquals(current, expected));
		}

		public void RemoveChangedHandler(EventHandler<EventArgs> value)
		{
			EventHandler<EventArgs> current = _networkStatusChanged;
			EventHandler<EventArgs> expected;
			do
			{
				expected = current;
				// Same loop as AddChangedHandler; removing a handler that isn't subscribed leaves
				// the list as it was.
				EventHandler<EventArgs> remaining = (EventHandler<EventArgs>)Delegate.Remove(expected, value);
				current = Interlocked.CompareExchange(ref _networkStatusChanged, remaining, expected);
			}
			while (!ReferenceEquals(current, expected));
		}

		void _onNetworkStatusChanged()
		{
			// The local copy stops a concurrent removal from making the field null between the
			// check and the call; handlers get a null sender.
			var handler = _networkStatusChanged;

			if (handler != null)
			{
				handler(null, EventArgs.Empty);
			}
		}

		/// <summary>
		/// SYSTEM RESOURCE ALLOCATION
		/// </summary>
		unsafe void Initialize()
		{
			try
			{
				// Create a pointer to our callback
				_callback = WatchSystemPreferencesforChanges;
				_callbackFuncPtr = Marshal.GetFunctionPointerForDelegate(_callback);

				_context = new DynamicStoreContext();

				// Create new dynamic store
				_store = SCDynamicStoreCreate(IntPtr.Zero,
					_symbol_storeName,
					_callbackFuncPtr,
					_context);

				// Each failed step throws so the catch below releases whatever was created so far.
				if (_store == IntPtr.Zero)
				{
					throw new ApplicationException(StringTable.x());
				}

				// Build pointers we will use to watch network settings for changes
				_notificationKey1 = SCDynamicStoreKeyCreateNetworkServiceEntity(
					IntPtr.Zero,
					_symbol_domain,
					_symbol_serviceId,
					_symbols_entity1);

				_notificationKey2 = SCDynamicStoreKeyCreateNetworkServiceEntity(
					IntPtr.Zero,
					_symbol_domain,
					_symbol_serviceId,
					_symbols_entity2);

				_notificationKey3 = SCDynamicStoreKeyCreateNetworkServiceEntity(
					IntPtr.Zero,
					_symbol_domain,
					_symbol_serviceId,
					_symbols_entity3);

				_notificationKey4 = SCDynamicStoreKeyCreateNetworkServiceEntity(
					IntPtr.Zero,
					_symbol_domain,
					_symbol_serviceId,
					_symbols_entity4);

				_notificationKey5 = SCDynamicStoreKeyCreateNetworkServiceEntity(
					IntPtr.Zero,
					_symbol_domain,
					_symbol_serviceId,
					_symbols_entity5);

				_notificationKey6 = SCDynamicStoreKeyCreateNetworkServiceEntity(
					IntPtr.Zero,
					_symbol_domain,
					_symbol_serviceId,
					_symbols_entity6);

				// Registration needs all six keys; a single failure aborts it.
				if (_notificationKey1 == IntPtr.Zero ||
					_notificationKey2 == IntPtr.Zero ||
					_notificationKey3 == IntPtr.Zero ||
					_notificationKey4 == IntPtr.Zero ||
					_notificationKey5 == IntPtr.Zero ||
					_notificationKey6 == IntPtr.Zero)
				{
					throw new ApplicationException(StringTable.Y());
				}

				// Convert CFString List
				var keyArray = new IntPtr[6] { _notificationKey1, _notificationKey2, _notificationKey3, _notificationKey4, _notificationKey5, _notificationKey6 };

				const int numOfKeys = 6;

				_notificationKeys = CFArrayCreate(IntPtr.Zero,
					keyArray,
					numOfKeys,
					IntPtr.Zero);

				if (_notificationKeys == IntPtr.Zero)
				{
					throw new ApplicationException(StringTable.y());
				}

				// Begin watching
				var status = SCDynamicStoreSetNotificationKeys(_store, IntPtr.Zero, _notificationKeys);

				if (!status)
				{
					throw new ApplicationException(StringTable.Z());
				}

				_CFRunLoopSource = SCDynamicStoreCreateRunLoopSource(IntPtr.Zero,
					_store,
					0);

				if (_CFRunLoopSource == IntPtr.Zero)
				{
					throw new ApplicationException(StringTable.z());
				}

				// Add to the run loop context so it's "alive"
				_CFRunLoop = CFRunLoopGetMain();

				if (_CFRunLoop == IntPtr.Zero)
				{
					throw new ApplicationException(StringTable.aA());
				}

				var runLoopModeBundle = CFBundleGetBundleWithIdentifier(_symbol_bundleIdentifier);
				// The run-loop mode is an exported data symbol: the lookup returns the symbol's
				// address, which is dereferenced to get the CFString it holds.
				var runLoopModePointer = (IntPtr*)(void*)CFBundleGetDataPointerForName(runLoopModeBundle, _symbol_runLoopModeName);

				_CFRunLoopMode = *runLoopModePointer;

				// From here store changes are delivered on the main thread's run loop in that
				// mode.
				CFRunLoopAddSource(_CFRunLoop, _CFRunLoopSource, _CFRunLoopMode);

				// Clean up, we are registered, but don't need leftover references...

				CFRelease(_notificationKey1);
				CFRelease(_notificationKey2);
				CFRelease(_notificationKey3);
				CFRelease(_notificationKey4);
				CFRelease(_notificationKey5);
				CFRelease(_notificationKey6);

				// Keys and array are released once registered; _store and _CFRunLoopSource stay
				// held for CleanupOnDemand.
				CFRelease(_notificationKeys);
			}
			catch (Exception)
			{
				// The exception is not rethrown: the instance is still constructed, but no
				// notifications will arrive.
				if (_notificationKey1 != IntPtr.Zero)
				{
					CFRelease(_notificationKey1);
				}

				if (_notificationKey2 != IntPtr.Zero)
				{
					CFRelease(_notificationKey2);
				}

				if (_notificationKey3 != IntPtr.Zero)
				{
					CFRelease(_notificationKey3);
				}

				if (_notificationKey4 != IntPtr.Zero)
				{
					CFRelease(_notificationKey4);
				}

				if (_notificationKey5 != IntPtr.Zero)
				{
					CFRelease(_notificationKey5);
				}

				if (_notificationKey6 != IntPtr.Zero)
				{
					CFRelease(_notificationKey6);
				}

				if (_notificationKeys != IntPtr.Zero)
				{
					CFRelease(_notificationKeys);
				}

				if (_store != IntPtr.Zero)
				{
					CFRelease(_store);
				}

				if (_CFRunLoopSource != IntPtr.Zero)
				{
					CFRelease(_CFRunLoopSource);
				}

				// Store and source are released above, so CleanupOnDemand must not release them again.
				_CFRunLoop = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Clean up CFRunLoopSource, CFRunLoop and CFStore references if they still exist.
		/// </summary>
		private void CleanupOnDemand()
		{
			// The check makes cleanup happen once; zeroing _CFRunLoop turns later calls, such as
			// the finalizer after Dispose, into no-ops. The source leaves the run loop before it
			// and the store are released.
			if (_CFRunLoop != IntPtr.Zero)
			{
				CFRunLoopRemoveSource(_CFRunLoop, _CFRunLoopSource, _CFRunLoopMode);
				CFRelease(_store);
				CFRelease(_CFRunLoopSource);
				_CFRunLoop = IntPtr.Zero;
			}
		}

		/// <summary>
		/// When a network change occurs, the system will send an event to this Method.
		/// </summary>
		private void WatchSystemPreferencesforChanges(IntPtr store, IntPtr changedKeys, IntPtr info)
		{
			// The store, changed keys and info pointer are ignored; each change raises one
			// notification.
			_onNetworkStatusChanged();
		}

		/// <summary>
		/// SYSTEM RESOURCE DISPOSAL
		/// </summary>
		public void Dispose()
		{
			// Finalization isn't suppressed, but the finalizer's later cleanup finds _CFRunLoop
			// zero and does nothing.
			ReleaseResources(true);
		}

		protected virtual void ReleaseResources(bool disposing)
		{
			// The disposing flag doesn't change the path: disposal and finalization release the
			// same native objects.
			CleanupOnDemand();
		}
	}
}
