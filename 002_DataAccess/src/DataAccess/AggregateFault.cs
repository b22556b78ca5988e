/*
 * Exception type that holds a caller-supplied list of exceptions, with no message passed to the
 * base.
 */
using System;
using System.Collections.Generic;

namespace DataAccess {
    public class AggregateFault : Exception {
        private readonly List<Exception> _exceptions;
        public AggregateFault(List<Exception> exceptions) : base() {
            // Keeps the caller's list itself rather than a copy.
            this._exceptions = exceptions;
        }
    }
}
