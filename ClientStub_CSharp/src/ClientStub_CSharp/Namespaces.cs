// Namespaces that files of this library import and that hold no type of their own.
namespace ClientStub_CSharp.utility { }
namespace ClientStub_CSharp.com.lanmeno.clientstub.role { }
namespace ClientStub_CSharp.com.lanmeno.clientstub.jsonfactory { }
namespace ClientStub_CSharp.com.lanmeno.clientstub.client.ds { }
