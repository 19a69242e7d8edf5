// Stand-in of the Texture2DExt package: an empty namespace that three scripts import.
namespace Texture2DExt { }
