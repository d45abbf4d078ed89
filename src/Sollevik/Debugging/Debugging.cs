// PhotoBGController, PhotoBoothDataManager and PhoneRequestAccessDialogController import
// Sollevik.Debugging; no type of it is used, so the namespace stands here empty.
namespace Sollevik.Debugging
{
}
