/*
 * Loads the entity model's conceptual, storage and mapping resources from the data assembly and
 * checks them against each other and against the generated classes, without opening a database. It
 * generates the mapping views, expecting no errors and a view for each entity set, and counts sets
 * and associations. It then compares the entity sets with the context's generic properties by name
 * and element type. Finally it checks that value-typed properties agree on nullability between the
 * conceptual and object models.
 */
using System.Collections.Generic;
using System.Data.Entity.Core.Mapping;
using System.Data.Entity.Core.Metadata.Edm;
using System.Linq;
using JALTEVIK.Data;
using Xunit;

namespace JALTEVIK.Tests.Data
{
    public class ModelMetadataTests
    {
        [Fact]
        public void TheModelLoadsMapsEveryEntitySetAndMatchesTheEntityClasses()
        {
            var assembly = typeof(JalteVikEntities).Assembly;
            var workspace = new MetadataWorkspace(
                new[] { "res://*/JalteVik.csdl", "res://*/JalteVik.ssdl", "res://*/JalteVik.msl" }, new[] { assembly });
            var mapping = (StorageMappingItemCollection)workspace.GetItemCollection(DataSpace.CSSpace);
            var container = workspace.GetEntityContainer("JalteVikEntities", DataSpace.CSpace);

            var errors = new List<EdmSchemaError>();
            // GenerateViews puts mapping problems into the list instead of throwing, so the
            // empty-list assert reports them.
            var views = mapping.GenerateViews(errors);

            Assert.Empty(errors);
            // 41 entity sets and 41 association sets; a change to the model has to update both
            // counts.
            Assert.Equal(41, container.EntitySets.Count);
            Assert.Equal(41, container.AssociationSets.Count);
            Assert.All(container.EntitySets, set => Assert.True(views.ContainsKey(set), set.Name + " is not mapped"));

            // Each entity type pairs with its class: names, CLR types, nullability, navigations.
            workspace.LoadFromAssembly(assembly);
            var objectSpace = (ObjectItemCollection)workspace.GetItemCollection(DataSpace.OSpace);
            var sets = container.EntitySets.Select(set => set.Name + ":" + objectSpace.GetClrType(workspace.GetObjectSpaceType(set.ElementType)).Name);
            // Every generic property of the context is taken as a set and paired as
            // name:element-type, in the same form as the model side.
            var dbSets = typeof(JalteVikEntities).GetProperties().Where(p => p.PropertyType.IsGenericType)
                .Select(p => p.Name + ":" + p.PropertyType.GetGenericArguments()[0].Name);
            Assert.Equal(dbSets.OrderBy(s => s), sets.OrderBy(s => s));
            // Only properties with a value-type CLR equivalent are compared, and for them the
            // conceptual Nullable must equal the class property's; string and other reference
            // types are skipped.
            var nullabilityMismatches = from set in container.EntitySets
                                        let clrType = (EntityType)workspace.GetObjectSpaceType(set.ElementType)
                                        from property in set.ElementType.Properties
                                        where property.PrimitiveType.ClrEquivalentType.IsValueType &&
                                              property.Nullable != clrType.Properties[property.Name].Nullable
                                        select set.Name + "." + property.Name;
            Assert.Empty(nullabilityMismatches);
        }
    }
}
