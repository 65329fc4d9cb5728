/*
 * Exercises the Newtonsoft-backed JsonService. An interop mapping lets an interface-typed property
 * be built from JSON, JsonProperty gives a member its own name and JsonIgnore leaves it out,
 * malformed input throws, and a missing key reads as null.
 */
using CYDAVIK.Core.SerializationService.Json;
using CYDAVIK.JsonServices.V1.Attributes;
using CYDAVIK.JsonServices.V1.Interfaces;
using Xunit;
using JsonService = CYDAVIK.JsonServices.Newtonsoft.Json.V1.Core.JsonService;

namespace CYDAVIK.Tests
{
    public class JsonServiceTests
    {
        public interface IPet
        {
            string PetName { get; }
        }

        public class Pet : IPet
        {
            public string PetName { get; set; }
        }

        public class Owner
        {
            public IPet Pet { get; set; }

            [JsonProperty("contentItems")]
            public string[] Items { get; set; }

            [JsonIgnore]
            public string Secret { get; set; }
        }

        [Fact]
        public void AnInteropMappingLetsAnInterfaceTypedMemberDeserialize()
        {
            var service = new JsonService();
            // IPet is an interface, so this mapping names Pet as the type to create wherever an
            // IPet is read.
            service.MapInteropType<IPet, Pet>();

            // The keys are snake case: "pet" fills Pet and "pet_name" fills PetName.
            Owner owner = service.Deserialize<Owner>("{\"pet\": {\"pet_name\": \"Rex\"}}");

            Assert.Equal("Rex", Assert.IsType<Pet>(owner.Pet).PetName);
        }

        [Fact]
        public void JsonPropertyNamesTheFieldAndJsonIgnoreLeavesItOut()
        {
            var service = new JsonService();

            string json = service.Serialize(new Owner { Items = new[] { "a" }, Secret = "s" });

            // The null Pet is still written, as "pet":null; Items is written as "contentItems";
            // Secret does not appear.
            Assert.Equal("{\"pet\":null,\"contentItems\":[\"a\"]}", json);
            Assert.Equal(new[] { "b" }, service.Deserialize<Owner>("{\"contentItems\": [\"b\"]}").Items);
        }

        [Fact]
        public void BadInputRaisesTheLibrarysException()
        {
            var service = new JsonService();

            // Both inputs are cut off mid-value; the typed call must throw
            // JsonDeserializationException exactly, while the untyped one may throw any type
            // derived from JsonException.
            Assert.Throws<JsonDeserializationException>(() => service.Deserialize<Owner>("{\"pet\": "));
            Assert.ThrowsAny<JsonException>(() => service.Deserialize("{\"pet\": [1,"));
        }

        [Fact]
        public void AMissingPropertyReadsAsNothingSoTheRequestTokenIsLookedForAtTheRoot()
        {
            var service = new JsonService();

            // A key that is absent reads as null rather than throwing, whether it is missing at
            // the root or inside an empty payload object.
            Assert.Null(service.Deserialize("{\"request_token\": \"t\"}").GetValue<IDynamicObject>("payload"));
            Assert.Null(service.Deserialize("{\"payload\": {}}").GetValue<IDynamicObject>("payload").GetValue<string>("request_token"));
        }
    }
}
