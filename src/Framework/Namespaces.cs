// Namespaces the app's files import without using anything from them.
namespace dranevel.RoutineBuilding { }
namespace dranevel.DataStorage { }
namespace dranevel.TcpClientPrime { }
namespace dranevel.StoreHandler { }
namespace dranevel.Audio { }
namespace DraneVel { }
namespace LinqTools { }
namespace Assets.Scripts { }
namespace WebAPI.GoogleFit { }
namespace WebAPI.HealthGraph { }
namespace WebAPI.Walgreens { }
