// Stand-in for R.NET (namespace RDotNet), the bridge to an R installation, which is not served;
// R itself can't be had here. A plain stand-in: the engine never starts (IsRunning stays false
// after Initialize), so the editor reports that R couldn't be initialized, and evaluating
// anything fails. Only the members the editor's R box (023 RBox) uses are here.
using System;
using System.Runtime.InteropServices;
using RDotNet.Graphics;

namespace RDotNet
{
    /// <summary>The R engine: one per process.</summary>
    public class REngine : SafeHandle
    {
        static REngine _instance;

        REngine() : base(IntPtr.Zero, true)
        {
        }

        public static REngine GetInstance()
        {
            return _instance ?? (_instance = new REngine());
        }

        /// <summary>Would point PATH and R_HOME at the R installation; there is none here.</summary>
        public static void SetEnvironmentVariables()
        {
        }

        public override bool IsInvalid => true;

        /// <summary>True once R has started; never here.</summary>
        public bool IsRunning => false;

        public REnvironment GlobalEnvironment => throw NotAvailable();

        /// <summary>Would start R; without R the engine stays stopped.</summary>
        public void Initialize()
        {
        }

        public SymbolicExpression Evaluate(string statement)
        {
            throw NotAvailable();
        }

        public SymbolicExpression GetSymbol(string name)
        {
            throw NotAvailable();
        }

        public REnvironment CreateEnvironment(REnvironment parent)
        {
            throw NotAvailable();
        }

        public CharacterVector CreateCharacterVector(string[] values)
        {
            throw NotAvailable();
        }

        public void ClearGlobalEnvironment()
        {
        }

        public void ForceGarbageCollection()
        {
        }

        /// <summary>Makes the device R's current graphics device.</summary>
        public void Install(out DeviceDescription description, IGraphicsDevice device)
        {
            throw NotAvailable();
        }

        protected override bool ReleaseHandle()
        {
            return true;
        }

        static Exception NotAvailable()
        {
            return new InvalidOperationException("R is not available: the R engine is not running.");
        }
    }

    /// <summary>An R value.</summary>
    public class SymbolicExpression
    {
        public Function AsFunction()
        {
            return this as Function ?? throw new InvalidCastException("Not an R function.");
        }

        public CharacterVector AsCharacter()
        {
            return this as CharacterVector ?? throw new InvalidCastException("Not an R character vector.");
        }
    }

    public abstract class Function : SymbolicExpression
    {
        public abstract SymbolicExpression Invoke(params SymbolicExpression[] args);
    }

    public abstract class REnvironment : SymbolicExpression
    {
        public abstract void SetSymbol(string name, SymbolicExpression expression);

        public abstract SymbolicExpression GetSymbol(string name);
    }

    public abstract class CharacterVector : SymbolicExpression
    {
        public abstract string[] ToArray();
    }
}
