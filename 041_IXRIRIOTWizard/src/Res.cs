// IXRIRIO.Res: the namespace of the wizard's generated resources, imported by CDirPage, CTWizardPage
// and CChoiceTable; none of its members is used, the pages load their images from images/*.xaml.
namespace IXRIRIO.Res
{
}
