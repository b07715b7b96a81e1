/*
 * Init returns both ISecure and ISecureFile through out parameters, alongside version and
 * file-list queries.
 */
namespace DALTALIX
{
	public interface ISecureInit
	{
		uint Init(out string message, out ISecure secureInf, out ISecureFile secureFile);
		
		uint Shutdown();
		
		uint LibraryVersion(out string verString, out string serialNumber);
		
		string[] AppFileList();
		
		string[] DependentAppFileList();
		
		string[] DependentOSFileList();
	}
}
