// Namespaces the app's files import but take nothing from; an empty declaration makes them exist.
namespace ValleRo.Constants { }
namespace ValleRo.Dependencies { }
namespace ValleRo.Data.Repositories { }
namespace ValleRo.CommunicationHelpers { }
namespace ZENLARIX.RENDATRO.Business.Entities { }
namespace Services { }
namespace XamarinForms.Localize { }
