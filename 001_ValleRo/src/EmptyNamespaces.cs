// Namespaces that files import but take nothing from (see also ImportedNamespaces.cs).
namespace ZENLARIX.RENDATRO.Business.Entities { }
namespace Services { }
namespace XamarinForms.Localize { }
