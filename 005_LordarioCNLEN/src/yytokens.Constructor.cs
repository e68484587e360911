using Tools;
namespace Lordario.CNL.EN
{
    public partial class yytokens
    {
        /// <summary>
        /// The constructor tokens calls. The generated one also loaded the scanner tables, which
        /// are not in the sources, so this one only hands the error handler on.
        /// </summary>
        public yytokens(ErrorHandler eh) : base(eh)
        {
        }
    }
}
