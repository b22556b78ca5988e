// Stand-in for the macOS SystemConfiguration dynamic store and the CoreFoundation calls beside it
// (CFString, CFArray, CFRunLoop, CFBundle), which these machines lack. Handles are plain objects
// behind GCHandles; a store whose run-loop source is on the main run loop hears of every change
// to .NET's NetworkChange (address or availability), or one reported through NotifyChange, and
// calls its callout on the main thread.
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;

namespace SystemConfiguration
{
	public static class DynamicStore
	{
		sealed class Store
		{
			public IntPtr Callout;
			public string[] Keys = new string[0];
		}

		sealed class RunLoopSource
		{
			public IntPtr Store;
			public bool Added;
		}

		static readonly object gate = new object ();
		static readonly List<RunLoopSource> sources = new List<RunLoopSource> ();
		static readonly Dictionary<string, IntPtr> dataSymbols = new Dictionary<string, IntPtr> ();
		static readonly IntPtr mainRunLoop = Retain (new object ());

		static DynamicStore ()
		{
			NetworkChange.NetworkAddressChanged += (sender, e) => NotifyChange ();
			NetworkChange.NetworkAvailabilityChanged += (sender, e) => NotifyChange ();
		}

		static IntPtr Retain (object value)
		{
			return GCHandle.ToIntPtr (GCHandle.Alloc (value));
		}

		static T Get<T> (IntPtr handle) where T : class
		{
			return handle == IntPtr.Zero ? null : GCHandle.FromIntPtr (handle).Target as T;
		}

		/// <summary>
		/// Tells every store on the main run loop that its keys changed, as the system does when
		/// a network service changes.
		/// </summary>
		public static void NotifyChange ()
		{
			List<RunLoopSource> added;
			lock (gate) {
				added = sources.FindAll (source => source.Added);
			}
			foreach (var source in added) {
				var store = Get<Store> (source.Store);
				if (store == null || store.Callout == IntPtr.Zero || store.Keys.Length == 0) {
					continue;
				}
				var callout = store.Callout;
				var storeHandle = source.Store;
				AppKit.NSApplication.RunOnMainThread (() => {
					var changedKeys = Retain (store.Keys.Clone ());
					try {
						Call (callout, storeHandle, changedKeys);
					} finally {
						CFRelease (changedKeys);
					}
				}, false);
			}
		}

		static unsafe void Call (IntPtr callout, IntPtr store, IntPtr changedKeys)
		{
			((delegate* unmanaged<IntPtr, IntPtr, IntPtr, void>)callout) (store, changedKeys, IntPtr.Zero);
		}

		public static IntPtr __CFStringMakeConstantString (string cStr)
		{
			return Retain (cStr ?? string.Empty);
		}

		public static IntPtr SCDynamicStoreCreate<TContext> (IntPtr allocator, IntPtr name, IntPtr callout, TContext context)
		{
			return Retain (new Store { Callout = callout });
		}

		public static IntPtr SCDynamicStoreKeyCreateNetworkServiceEntity (IntPtr cfAllocatorRef, IntPtr domain, IntPtr serviceID, IntPtr entity)
		{
			return Retain (Get<string> (domain) + "/Network/Service/" + Get<string> (serviceID) + "/" + Get<string> (entity));
		}

		public static IntPtr CFArrayCreate (IntPtr allocator, IntPtr[] values, int numberOfValues, IntPtr callBacks)
		{
			var array = new IntPtr[numberOfValues];
			Array.Copy (values, array, numberOfValues);
			return Retain (array);
		}

		public static bool SCDynamicStoreSetNotificationKeys (IntPtr store, IntPtr keys, IntPtr patterns)
		{
			var target = Get<Store> (store);
			if (target == null) {
				return false;
			}
			var watched = new List<string> ();
			foreach (var array in new[] { keys, patterns }) {
				foreach (var key in Get<IntPtr[]> (array) ?? new IntPtr[0]) {
					watched.Add (Get<string> (key));
				}
			}
			target.Keys = watched.ToArray ();
			return true;
		}

		public static IntPtr SCDynamicStoreCreateRunLoopSource (IntPtr allocator, IntPtr storeRef, int order)
		{
			if (Get<Store> (storeRef) == null) {
				return IntPtr.Zero;
			}
			var source = new RunLoopSource { Store = storeRef };
			lock (gate) {
				sources.Add (source);
			}
			return Retain (source);
		}

		public static IntPtr CFRunLoopGetMain ()
		{
			return mainRunLoop;
		}

		public static void CFRunLoopAddSource (IntPtr rl, IntPtr source, IntPtr mode)
		{
			var target = Get<RunLoopSource> (source);
			if (target != null && rl == mainRunLoop) {
				target.Added = true;
			}
		}

		public static void CFRunLoopRemoveSource (IntPtr rl, IntPtr source, IntPtr mode)
		{
			var target = Get<RunLoopSource> (source);
			if (target != null) {
				target.Added = false;
			}
		}

		public static IntPtr CFBundleGetBundleWithIdentifier (IntPtr cfStringRef)
		{
			return Retain (Get<string> (cfStringRef) ?? string.Empty);
		}

		/// <summary>
		/// The address of an exported constant: memory holding a CFString named after the symbol.
		/// </summary>
		public static IntPtr CFBundleGetDataPointerForName (IntPtr cfBundleRef, IntPtr symbol)
		{
			var name = Get<string> (symbol) ?? string.Empty;
			lock (gate) {
				if (!dataSymbols.TryGetValue (name, out IntPtr pointer)) {
					pointer = Marshal.AllocHGlobal (IntPtr.Size);
					Marshal.WriteIntPtr (pointer, Retain (name));
					dataSymbols [name] = pointer;
				}
				return pointer;
			}
		}

		public static void CFRelease (IntPtr cf)
		{
			var handle = GCHandle.FromIntPtr (cf);
			if (handle.Target is RunLoopSource source) {
				lock (gate) {
					sources.Remove (source);
				}
			}
			handle.Free ();
		}
	}
}
