using JALTEVIK.BusinessLogic;

namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// The View for Surveillance Grid
    /// </summary>
    public interface ISurveillanceGridView
    {
        /// <summary>
        /// Gets or sets the surveillance grid model.
        /// </summary>
        /// <value>The surveillance grid model.</value>
        SurveillanceGrid SurveillanceGridModel { get; set; }
    }
}
