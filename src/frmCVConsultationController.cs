using Foundation;
using AppKit;
using System;

namespace GalroVex
{
	/// <summary>
	/// The window controller associated with the frmCVConsultation.
	/// Use the Xcode designer to edit this controllers associated XIB file.
	/// </summary>
	[Register("frmCVConsultationController")]
	public partial class frmCVConsultationController : NSWindowController
	{
        #region Variables

		// Patients Main Window Frame
		internal FrmPatients fM;

		// Set if its a new entry
		internal bool IsNewEntry;

		/// <summary>
		/// Repertorisation file name for the visit.
		/// </summary>
		internal string sRepFile;
		/// <summary>
		/// Patient the visit belongs to.
		/// </summary>
		internal int PatientID;
		/// <summary>
		/// Identifier of the visit being edited.
		/// </summary>
		internal int CurrentID;

        #endregion Variables

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GalroVex.frmCVConsultationController" /> class.
        /// </summary>
        /// <param name="handle">Handle.</param>
        public frmCVConsultationController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GalroVex.frmCVConsultationController" /> class.
        /// </summary>
        /// <param name="coder">Coder.</param>
        [Export("initWithCoder:")]
        public frmCVConsultationController(NSCoder coder) : base(coder)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GalroVex.frmCVConsultationController" /> class.
        /// </summary>
        public frmCVConsultationController() : base("frmCVConsultation")
        {
        }

        #endregion Constructors

        /// <summary>
        /// Awakes from nib.
        /// </summary>
        public override void AwakeFromNib()
        {
            // No setup beyond the base class; the window does its own.
            base.AwakeFromNib();
        }


        //strongly typed window accessor
        public new frmCVConsultation Window
        {
            get {
                // Cast to the consultation form; it throws if the controller has some other
                // window.
                return (frmCVConsultation)base.Window;
            }
        }

    }
}
