// Namespaces that files of this service import and that hold no type it uses.
namespace DSShared.com.lanmeno.dsclient.commu.agent { }
namespace DSShared.com.lanmeno.dsclient.crypto { }
namespace DSDeployShared.com.lanmeno.dsdeploy.core { }
