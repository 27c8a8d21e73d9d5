// Stand-in for the .NET Framework's System.AddIn (Mono has none): the base of the add-in-side adapters and
// the handle by which the other side keeps a contract alive. Everything here runs in the host's
// application domain, so there is no remoting lease; the lifetime tokens are counted and the contract is
// told (OnFinalRevoke) when the last one is revoked.
using System;
using System.AddIn.Contract;
using System.Collections.Generic;
using System.Threading;

namespace System.AddIn.Pipeline
{
    public class ContractBase : MarshalByRefObject, IContract
    {
        private readonly List<int> _lifetimeTokens = new List<int>();
        private static int _lastToken;

        public ContractBase()
        {
        }

        public virtual bool RemoteEquals(IContract contract)
        {
            return Equals(contract);
        }

        public virtual string RemoteToString()
        {
            return ToString();
        }

        public virtual int GetRemoteHashCode()
        {
            return GetHashCode();
        }

        /// <summary>
        /// Returns this contract when it implements the contract type named (by its assembly-qualified or full
        /// name), else null.
        /// </summary>
        public virtual IContract QueryContract(string contractIdentifier)
        {
            if (contractIdentifier == null)
            {
                throw new ArgumentNullException("contractIdentifier");
            }
            foreach (Type contractType in GetType().GetInterfaces())
            {
                if (contractIdentifier == contractType.AssemblyQualifiedName || contractIdentifier == contractType.FullName)
                {
                    return this;
                }
            }
            return null;
        }

        public int AcquireLifetimeToken()
        {
            int token = Interlocked.Increment(ref _lastToken);
            lock (_lifetimeTokens)
            {
                _lifetimeTokens.Add(token);
            }
            return token;
        }

        public void RevokeLifetimeToken(int token)
        {
            bool last;
            lock (_lifetimeTokens)
            {
                if (!_lifetimeTokens.Remove(token))
                {
                    throw new InvalidOperationException("The lifetime token " + token + " is not held on this contract.");
                }
                last = _lifetimeTokens.Count == 0;
            }
            if (last)
            {
                OnFinalRevoke();
            }
        }

        /// <summary>Called when the last lifetime token is revoked: nobody holds the contract any more.</summary>
        protected virtual void OnFinalRevoke()
        {
        }
    }

    /// <summary>
    /// Holds a lifetime token on a contract for as long as the adapter that holds the handle lives.
    /// </summary>
    public class ContractHandle : IDisposable
    {
        private IContract _contract;
        private int _token;

        public ContractHandle(IContract contract)
        {
            if (contract == null)
            {
                throw new ArgumentNullException("contract");
            }
            _contract = contract;
            _token = contract.AcquireLifetimeToken();
        }

        public IContract Contract
        {
            get { return _contract; }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            IContract contract = Interlocked.Exchange(ref _contract, null);
            if (contract != null)
            {
                contract.RevokeLifetimeToken(_token);
            }
        }
    }
}
