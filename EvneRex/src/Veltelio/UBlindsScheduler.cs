using System;
namespace Veltelio
{
	/// <summary>
	/// This is a universal scheduler that also carries a BlindsType; slot handling is inherited
	/// unchanged.
	/// </summary>
	public class UBlindsScheduler : UniversalScheduler
    {
		/// <summary>
		/// Initializes a new instance of the <see cref="T:Veltelio.UBlindsScheduler"/> class.
		/// </summary>
		/// <param name="id">Identifier.</param>
        public UBlindsScheduler(Int64 id, String name = null, String friendlyName = null)
            : base(id, name, friendlyName)
		{
        }

        public BlindsType BlindsType { get; set; }
    }
}
