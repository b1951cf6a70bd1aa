/*
 * An EF Core migration for AdminDbContext that adds an optional StartUrl text column, capped at
 * 4096 characters, to the Sessions table, and drops it again when rolled back.
 */
using RalvaTec.Infrastructure.Storage;

#nullable disable

namespace RalvaTec.Infrastructure.Storage;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

[DbContext(typeof(AdminDbContext))]
[Migration("20261120155100_AddBrowserSessionStartUrl")]
public sealed class AddBrowserSessionStartUrl : Migration
{
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        migrationBuilder.AddColumn<string>(
            name: "StartUrl",
            table: "Sessions",
            type: "TEXT",
            maxLength: 4096,
            nullable: true);
    }

    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Rolling back discards every stored start page, but the session rows stay.
        migrationBuilder.DropColumn(
            name: "StartUrl",
            table: "Sessions");
    }
}
